/*
 * Holds one row of the upgrade table: an id, a level string and three slot cost and value pairs.
 * The data table calls one of the two ParseDataRow overloads, on either a text row or a binary
 * slice. Both assign the properties in the same fixed order and then call GeneratePropertyArray. A
 * column that is not a number makes int.Parse throw, and a short row fails when indexing the
 * column array.
 */
using GameFramework;
using System;
using System.IO;
using System.Text;
using PrivoNix;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 系统升级.
    /// </summary>
    public class TBUpgrade : DataRowBase
    {
        private int m_Id = 0;

        /// <summary>
        /// Backed by m_Id, which only ParseDataRow assigns. The value is 0 before any row is
        /// parsed.
        /// </summary>
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// 级别.
        /// </summary>
        public string Level
        {
            get;
            private set;
        }

        /// <summary>
        /// 第一槽位-花费.
        /// </summary>
        public int Slot1Cost
        {
            get;
            private set;
        }

        /// <summary>
        /// 第一槽位-效果.
        /// </summary>
        public int Slot1Value
        {
            get;
            private set;
        }

        /// <summary>
        /// 第二槽位-花费.
        /// </summary>
        public int Slot2Cost
        {
            get;
            private set;
        }

        /// <summary>
        /// 第二槽位-效果.
        /// </summary>
        public int Slot2Value
        {
            get;
            private set;
        }

        /// <summary>
        /// 第三槽位-花费.
        /// </summary>
        public int Slot3Cost
        {
            get;
            private set;
        }

        /// <summary>
        /// 第三槽位-效果.
        /// </summary>
        public int Slot3Value
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // Splits on the shared column separators, then strips the shared trim characters from
            // each column so the parses below see bare values.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }
            int index = 0;
            // Column 0 is skipped, so the id is read from column 1 and Slot3Value from column 8.
            // Rows need at least nine columns.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            Level = columnStrings[index++];
            Slot1Cost = int.Parse(columnStrings[index++]);
            Slot1Value = int.Parse(columnStrings[index++]);
            Slot2Cost = int.Parse(columnStrings[index++]);
            Slot2Value = int.Parse(columnStrings[index++]);
            Slot3Cost = int.Parse(columnStrings[index++]);
            Slot3Value = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The stream covers only startIndex to startIndex + length and cannot be written.
            // Reading beyond that slice throws.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // No skipped column exists in binary rows. Each integer is a 7-bit
                    // variable-length value, one byte when below 128, and Level is a
                    // length-prefixed UTF-8 string, read in the text path's order.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Level = binaryReader.ReadString();
                    Slot1Cost = binaryReader.Read7BitEncodedInt32();
                    Slot1Value = binaryReader.Read7BitEncodedInt32();
                    Slot2Cost = binaryReader.Read7BitEncodedInt32();
                    Slot2Value = binaryReader.Read7BitEncodedInt32();
                    Slot3Cost = binaryReader.Read7BitEncodedInt32();
                    Slot3Value = binaryReader.Read7BitEncodedInt32();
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
