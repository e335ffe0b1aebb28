/*
 * Parses one row of the map table into seventeen fields: eight integers (id, NextLevel, LevelSort,
 * the army and city limits and levels, LevelReward) and nine strings (scene, rule type, camera,
 * slot lists, AI type and cooldown, and the two looks). The text parser reads them from a trimmed,
 * delimited line starting at column 1; the binary parser reads the same sequence with
 * Read7BitEncodedInt32 and ReadString. Field order in both parsers must match the data exactly,
 * since each read takes the next column or bytes with no names attached.
 */
using System;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// 地图表
    /// </summary>
    public class TBLevel : DataRowBase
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
        /// 下一关
        /// </summary>
        public int NextLevel
        {
            get;
            private set;
        }
        /// <summary>
        /// 关卡顺序
        /// </summary>
        public int LevelSort
        {
            get;
            private set;
        }
        /// <summary>
        /// 场景名称
        /// </summary>
        public string SceneName
        {
            get;
            private set;
        }
        /// <summary>
        /// 中立城市初始兵总数
        /// </summary>
        public int NeutralCityArmy
        {
            get;
            private set;
        }
        /// <summary>
        /// 常规城市兵总数限制
        /// </summary>
        public int CityArmyMax
        {
            get;
            private set;
        }
        /// <summary>
        /// AI的AI兵等级
        /// </summary>
        public int AIArmyLevel
        {
            get;
            private set;
        }
        /// <summary>
        /// AI控制的城市的城市等级
        /// </summary>
        public int AICityLevel
        {
            get;
            private set;
        }
        /// <summary>
        /// 规则类型
        /// </summary>
        public string ConfigType
        {
            get;
            private set;
        }
        /// <summary>
        /// 摄像机id
        /// </summary>
        public string Camera
        {
            get;
            private set;
        }
        /// <summary>
        /// PlayerSlots
        /// </summary>
        public string PlayerSlots
        {
            get;
            private set;
        }
        /// <summary>
        /// AISlots
        /// </summary>
        public string AISlots
        {
            get;
            private set;
        }
        /// <summary>
        /// 关卡奖励
        /// </summary>
        public int LevelReward
        {
            get;
            private set;
        }
        /// <summary>
        /// 关卡AI类型
        /// </summary>
        public string LevelAIType
        {
            get;
            private set;
        }
        /// <summary>
        /// 关卡AI冷却
        /// </summary>
        public string LevelAICooldown
        {
            get;
            private set;
        }
        public string AICityLook
        {
            get;
            private set;
        }
        public string AISoldierLook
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
            // Column 0 is skipped, so a valid line needs at least 18 columns (indices 0 to 17);
            // fewer throws IndexOutOfRangeException.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            // NextLevel holds another row's id as stored; the parser does not check that such a
            // row exists.
            NextLevel = int.Parse(columnStrings[index++]);
            LevelSort = int.Parse(columnStrings[index++]);
            SceneName = columnStrings[index++];
            NeutralCityArmy = int.Parse(columnStrings[index++]);
            CityArmyMax = int.Parse(columnStrings[index++]);
            AIArmyLevel = int.Parse(columnStrings[index++]);
            AICityLevel = int.Parse(columnStrings[index++]);
            ConfigType = columnStrings[index++];
            Camera = columnStrings[index++];
            // PlayerSlots and AISlots are kept as raw strings; any inner list format is left to
            // their readers.
            PlayerSlots = columnStrings[index++];
            AISlots = columnStrings[index++];
            // Example: with column 13 reading "150", LevelReward becomes 150, while "150.5" would
            // make int.Parse throw FormatException.
            LevelReward = int.Parse(columnStrings[index++]);
            // LevelAIType and LevelAICooldown are strings in this table, unlike the integer fields
            // of TBAI rows, so no numeric parsing happens for them here.
            LevelAIType = columnStrings[index++];
            LevelAICooldown = columnStrings[index++];
            AICityLook = columnStrings[index++];
            AISoldierLook = columnStrings[index++];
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
                    // The binary record starts directly with the id; it has no skipped leading
                    // field as the text form does.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    NextLevel = binaryReader.Read7BitEncodedInt32();
                    LevelSort = binaryReader.Read7BitEncodedInt32();
                    // Strings are length-prefixed and decoded as UTF-8, so a wrong length would
                    // misalign every later field.
                    SceneName = binaryReader.ReadString();
                    NeutralCityArmy = binaryReader.Read7BitEncodedInt32();
                    CityArmyMax = binaryReader.Read7BitEncodedInt32();
                    AIArmyLevel = binaryReader.Read7BitEncodedInt32();
                    AICityLevel = binaryReader.Read7BitEncodedInt32();
                    ConfigType = binaryReader.ReadString();
                    Camera = binaryReader.ReadString();
                    PlayerSlots = binaryReader.ReadString();
                    AISlots = binaryReader.ReadString();
                    // LevelReward sits between the slot strings and the AI strings, matching its
                    // text column position.
                    LevelReward = binaryReader.Read7BitEncodedInt32();
                    LevelAIType = binaryReader.ReadString();
                    LevelAICooldown = binaryReader.ReadString();
                    AICityLook = binaryReader.ReadString();
                    AISoldierLook = binaryReader.ReadString();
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
