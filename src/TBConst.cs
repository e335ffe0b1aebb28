/*
 * Parses one row of the constant table: an integer id followed by ConfigName, ConfigType and
 * ConfigValue, all kept as strings. The text parser splits and trims a delimited line and skips
 * its first column; the binary parser reads the same four fields in the same order.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 常量数据表
    /// </summary>
    public class TBConst : DataRowBase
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
        /// 配置名称
        /// </summary>
        public string ConfigName
        {
            get;
            private set;
        }
        /// <summary>
        /// 配置类型
        /// </summary>
        public string ConfigType
        {
            get;
            private set;
        }
        /// <summary>
        /// 配置值
        /// </summary>
        public string ConfigValue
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
            index++;
            // Only the id is numeric, so only this column can throw FormatException; columns 2 to
            // 4 are taken as they are.
            m_Id = int.Parse(columnStrings[index++]);
            ConfigName = columnStrings[index++];
            ConfigType = columnStrings[index++];
            // ConfigValue stays text whatever ConfigType says; nothing in this row converts it.
            ConfigValue = columnStrings[index++];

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
                    // Each string is read as a length-prefixed UTF-8 value, so a wrong length
                    // would shift every later field.
                    ConfigName = binaryReader.ReadString();
                    ConfigType = binaryReader.ReadString();
                    ConfigValue = binaryReader.ReadString();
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
