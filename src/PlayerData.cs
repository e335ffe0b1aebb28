/*
 * Keeps the player's progress in memory and optionally persists it: each Set* method assigns its
 * property and, when needsave is true (the default), writes the same value to the game settings
 * under a "Player.*" key. Properties have private setters, so outside the class these methods are
 * the only way to change them. Some of the stored keys, such as Player.ArmyCounts and
 * Player.OutlineGold, are read back by AdManager.GetCommonParameter for event reports.
 * PlayerBuildings, PlayerArmys and PlayerArmyColors are serializable records of a Name with IsGet
 * and IsUnlock flags, and VarPlayerData wraps PlayerData as a framework variable.
 */
using GameFramework;
using System;
using UnityEngine;

namespace PrivoNix
{
    [Serializable]
    public class PlayerData
    {


        public int PlayerID
        {
            get;
            private set;
        }

        public int PlayerGold
        {
            get;
            private set;
        }

        public int PlayerLevel
        {
            get;
            private set;
        }

        public int PlayerBuilding
        {
            get;
            private set;
        }

        public int PlayerArmy
        {
            get;
            private set;
        }

        public int PlayerArmyColor
        {
            get;
            private set;
        }

        public string mPlayerBuildings
        {

            get;
            private set;

        }

        public string mPlayerArmys
        {

            get;
            private set;

        }

        public string mPlayerArmyColors
        {
            get;
            private set;
        }

        public int PlayerArmyCount
        {
            get;
            private set;
        }

        public float PlayerArmyAddSpeed
        {
            get;
            private set;
        }

        public int PlayerOutlineGold
        {
            get;
            private set;
        }


        /// <summary>
        /// With needsave false only the in-memory value changes, and the stored setting keeps its
        /// old value until a later call saves.
        /// </summary>
        public void SetPlayerId(int id, bool needsave = true)
        {
            PlayerID = id;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.id", id);
            }
        }

        public void SetPlayerGold(int gold, bool needsave = true)
        {
            PlayerGold = gold;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.Gold", gold);
            }
        }
        public void SetPlayerLevel(int level, bool needsave = true)
        {
            PlayerLevel = level;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.Level", level);
            }
        }
        public void SetPlayerBuilding(int building, bool needsave = true)
        {
            PlayerBuilding = building;
            if (needsave)
            {
                // The settings key is spelled "Player.Buliding", and readers must use that exact
                // spelling.
                GameEntry.Setting.SetInt("Player.Buliding", building);
            }
        }
        public void SetPlayerArmy(int army, bool needsave = true)
        {
            PlayerArmy = army;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.Army", army);
            }
        }
        public void SetPlayerArmyColor(int armyColor, bool needsave = true)
        {
            PlayerArmyColor = armyColor;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.ArmyColor", armyColor);
            }
        }

        /// <summary>
        /// Stores the list as one string; nothing here parses or checks its contents.
        /// </summary>
        public void SetPlayerBuildings(string list, bool needsave = true)
        {
            mPlayerBuildings = list;
            if (needsave)
            {
                GameEntry.Setting.SetString("Player.Bulidings", mPlayerBuildings);
            }
        }

        public void SetPlayerArmys(string list, bool needsave = true)
        {
            mPlayerArmys = list;
            if (needsave)
            {
                GameEntry.Setting.SetString("Player.Armys", list);
            }
        }
        public void SetPlayerArmyColors(string list, bool needsave = true)
        {
            mPlayerArmyColors = list;
            if (needsave)
            {
                GameEntry.Setting.SetString("Player.ArmyColors", list);
            }
        }

        public void SetPlayerArmyCount(int armyCount, bool needsave = true)
        {
            PlayerArmyCount = armyCount;
            if (needsave)
            {
                // Saved under the plural key "Player.ArmyCounts", which AdManager reports as
                // UnitLevel.
                GameEntry.Setting.SetInt("Player.ArmyCounts", armyCount);
            }
        }
        /// <summary>
        /// Takes an int although the property is a float, so only whole speeds pass through here;
        /// e.g. 3 becomes 3.0f in memory and is saved as 3.
        /// </summary>
        public void SetPlayerArmysAddSpeed(int addSpeed, bool needsave = true)
        {
            PlayerArmyAddSpeed = addSpeed;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.ArmyAddSpeed", addSpeed);
            }
        }
        public void SetPlayerOutlineGold(int outlineGold, bool needsave = true)
        {
            PlayerOutlineGold = outlineGold;
            if (needsave)
            {
                GameEntry.Setting.SetInt("Player.OutlineGold", outlineGold);
            }
        }


    }

    [Serializable]
    public class PlayerBuildings
    {
        public string Name;

        public bool IsGet;

        public bool IsUnlock;

    }
    [Serializable]
    public class PlayerArmys
    {
        public string Name;

        public bool IsGet;

        public bool IsUnlock;


    }
    [Serializable]
    public class PlayerArmyColors
    {

        public string Name;

        public bool IsGet;

        public bool IsUnlock;


    }




    /// <summary>
    /// Wraps PlayerData in the framework's Variable type so it can be passed where a Variable is
    /// expected.
    /// </summary>
    public class VarPlayerData : Variable<PlayerData>
    {
        public VarPlayerData()
        {
        }

        public VarPlayerData(PlayerData value) : base()
        {
            // SetValue stores the data in the base Variable, which the conversion to PlayerData
            // reads back through Value.
            SetValue(value);
        }

        public static implicit operator VarPlayerData(PlayerData value)
        {
            return new VarPlayerData(value);
        }

        public static implicit operator PlayerData(VarPlayerData value)
        {
            // Dereferences the wrapper, so converting a null VarPlayerData throws
            // NullReferenceException.
            return value.Value;
        }
    }

}
