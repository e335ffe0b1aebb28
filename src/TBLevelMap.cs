/*
 * Parses one row of the level-module table: an integer id, SceneID, Level and Point, then the
 * AIArmyLevel string. The text parser splits and trims a line and reads columns 1 to 5, and the
 * binary parser reads the same fields in the same order; both return true or throw on bad input.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 关卡模块数据表
    /// </summary>
    public class TBLevelMap : DataRowBase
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
        /// 地图ID
        /// </summary>
        public int SceneID
        {
            get;
            private set;
        }
        /// <summary>
        /// 关卡等级
        /// </summary>
        public int Level
        {
            get;
            private set;
        }
        /// <summary>
        /// 权重
        /// </summary>
        public int Point
        {
            get;
            private set;
        }
        /// <summary>
        /// AI兵种等级
        /// </summary>
        public string AIArmyLevel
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
            // Skips column 0, so a line needs at least six columns; e.g. "x", "7", "2", "3", "40",
            // "1,2" gives Id 7, SceneID 2, Level 3, Point 40 and AIArmyLevel "1,2".
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            SceneID = int.Parse(columnStrings[index++]);
            Level = int.Parse(columnStrings[index++]);
            // Point is stored as read; no range or total is checked here.
            Point = int.Parse(columnStrings[index++]);
            // AIArmyLevel is kept as text, unlike the integer AIArmyLevel in TBLevel rows.
            AIArmyLevel = columnStrings[index++];

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // No leading field is skipped in the binary form; four Read7BitEncodedInt32
                    // reads are followed by one ReadString.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    SceneID = binaryReader.Read7BitEncodedInt32();
                    Level = binaryReader.Read7BitEncodedInt32();
                    Point = binaryReader.Read7BitEncodedInt32();
                    AIArmyLevel = binaryReader.ReadString();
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
