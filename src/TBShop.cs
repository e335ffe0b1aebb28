/*
 * Parses one row of the skin shop table into an integer id, ItemType, LevelUnlock and
 * VideoRequire, plus a Prefab name string. The text parser reads trimmed columns 1 to 5 of a
 * delimited line, and the binary parser reads the same fields in the same order; both return true
 * or throw on malformed data.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 皮肤商店表
    /// </summary>
    public class TBShop : DataRowBase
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
        /// 类型
        /// </summary>
        public int ItemType
        {
            get;
            private set;
        }
        /// <summary>
        /// 解锁等级
        /// </summary>
        public int LevelUnlock
        {
            get;
            private set;
        }
        /// <summary>
        /// 是否需要视频
        /// </summary>
        public int VideoRequire
        {
            get;
            private set;
        }
        /// <summary>
        /// 预设名称
        /// </summary>
        public string Prefab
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
            // Skips column 0; a line with fewer than six columns throws IndexOutOfRangeException.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            ItemType = int.Parse(columnStrings[index++]);
            LevelUnlock = int.Parse(columnStrings[index++]);
            // VideoRequire is parsed as a plain int, not a bool, so "1" gives 1 and any other
            // integer is kept as it is for callers to interpret.
            VideoRequire = int.Parse(columnStrings[index++]);
            // Prefab is the trimmed text of column 5, with no check that it names anything.
            Prefab = columnStrings[index++];

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // Four Read7BitEncodedInt32 reads, then one ReadString, in the same order as
                    // the text columns.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    ItemType = binaryReader.Read7BitEncodedInt32();
                    LevelUnlock = binaryReader.Read7BitEncodedInt32();
                    VideoRequire = binaryReader.Read7BitEncodedInt32();
                    Prefab = binaryReader.ReadString();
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
