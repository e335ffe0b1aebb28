/*
 * Parses one row of the color table into an id, three color strings (CityColor, SoldierColor,
 * PlaneColor), the integers MinS and MaxS, and an AIColor string. The text parser reads trimmed
 * columns 1 to 7 of a delimited line; the binary parser reads the same seven fields in the same
 * order, with Read7BitEncodedInt32 for integers and ReadString for text.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 属性_颜色表
    /// </summary>
    public class TBPropColor : DataRowBase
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
        /// 主色
        /// </summary>
        public string CityColor
        {
            get;
            private set;
        }
        /// <summary>
        /// 次色
        /// </summary>
        public string SoldierColor
        {
            get;
            private set;
        }
        /// <summary>
        /// AI颜色
        /// </summary>
        public string PlaneColor
        {
            get;
            private set;
        }
        /// <summary>
        /// 随机色_最小等级
        /// </summary>
        public int MinS
        {
            get;
            private set;
        }
        /// <summary>
        /// 随机_最大等级
        /// </summary>
        public int MaxS
        {
            get;
            private set;
        }
        /// <summary>
        /// AI
        /// </summary>
        public string AIColor
        {
            get;
            private set;
        }


        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }
            int index = 0;
            // Column 0 is skipped, so at least eight columns are required, or indexing throws
            // IndexOutOfRangeException.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            // Colors are stored exactly as the trimmed column text; no color format is parsed or
            // checked here.
            CityColor = columnStrings[index++];
            SoldierColor = columnStrings[index++];
            PlaneColor = columnStrings[index++];
            MinS = int.Parse(columnStrings[index++]);
            // MinS and MaxS are parsed separately with no ordering check, so readers get exactly
            // the pair in the row, e.g. "2" and "6" become MinS 2 and MaxS 6.
            MaxS = int.Parse(columnStrings[index++]);
            AIColor = columnStrings[index++];
            index++;

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // The binary layout has no skipped leading field; it begins with the id.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    CityColor = binaryReader.ReadString();
                    SoldierColor = binaryReader.ReadString();
                    PlaneColor = binaryReader.ReadString();
                    MinS = binaryReader.Read7BitEncodedInt32();
                    MaxS = binaryReader.Read7BitEncodedInt32();
                    // AIColor comes last in both forms, after the two integers.
                    AIColor = binaryReader.ReadString();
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
