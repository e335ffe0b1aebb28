/*
 * Parses one row of the AI difficulty table, from either a delimited text line or a binary record,
 * into an id plus three integer settings. Both parsers fill the same fields in the same order and
 * return true; bad input surfaces as an exception rather than as false.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// AI难度表文件,表更新时，位对应枚举类型值。id形如（1-n）。参见EnumList-AILevel
    /// </summary>
    public class TBAI : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        /// <summary>
        /// AI类型
        /// </summary>
        public int LevelAIType
        {
            get;
            private set;
        }
        /// <summary>
        /// 冷却等级
        /// </summary>
        public int LevelAICooldown
        {
            get;
            private set;
        }
        /// <summary>
        /// 操作失误率
        /// </summary>
        public int LevelAIOutPercent
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                // Trims each column with DataTrimSeparators before any parsing, so those
                // characters never reach int.Parse or the stored strings.
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }
            int index = 0;
            // Skips column 0, so the id comes from column 1; a line with fewer than five columns
            // throws IndexOutOfRangeException.
            index++;
            // int.Parse throws FormatException on non-numeric text; e.g. columns "x", "3", "1",
            // "2", "10" give Id 3, LevelAIType 1, LevelAICooldown 2 and LevelAIOutPercent 10.
            m_Id = int.Parse(columnStrings[index++]);
            LevelAIType = int.Parse(columnStrings[index++]);
            LevelAICooldown = int.Parse(columnStrings[index++]);
            LevelAIOutPercent = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // The binary record has no skipped leading field, and each of the four values
                    // is read with Read7BitEncodedInt32, so the bytes must hold them in exactly
                    // this order.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    LevelAIType = binaryReader.Read7BitEncodedInt32();
                    LevelAICooldown = binaryReader.Read7BitEncodedInt32();
                    LevelAIOutPercent = binaryReader.Read7BitEncodedInt32();
                }
            }

            GeneratePropertyArray();
            return true;
        }

        private void GeneratePropertyArray()
        {
        }
    }
}
