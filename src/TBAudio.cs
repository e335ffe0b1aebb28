/*
 * Parses one row of the audio table into an id, the AudioName and AL strings and an integer
 * Category. The text parser reads them from a trimmed, delimited line, and the binary parser reads
 * the same fields in the same order; both return true and throw on malformed input.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 音乐音效表文件
    /// </summary>
    public class TBAudio : DataRowBase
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
        /// 音频名称
        /// </summary>
        public string AudioName
        {
            get;
            private set;
        }
        /// <summary>
        /// 音频路径
        /// </summary>
        public string AL
        {
            get;
            private set;
        }
        /// <summary>
        /// 分类
        /// </summary>
        public int Category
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
            // Column 0 is ignored; at least five columns are needed, or indexing throws
            // IndexOutOfRangeException.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            // AudioName and AL are taken as trimmed text with no further checks, so an empty
            // column gives an empty string.
            AudioName = columnStrings[index++];
            AL = columnStrings[index++];
            Category = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    // Strings are read with BinaryReader.ReadString as length-prefixed values
                    // decoded by the reader's UTF-8 encoding, while integers use
                    // Read7BitEncodedInt32.
                    AudioName = binaryReader.ReadString();
                    AL = binaryReader.ReadString();
                    Category = binaryReader.Read7BitEncodedInt32();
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
