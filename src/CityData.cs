/*
 * Holds one city's camp, garrison and growth settings. The garrison is a float so that fractional
 * growth per tick adds up, while ArmyNum exposes its floor. Assigning a different CampId reloads
 * Limite and Increase from the level and upgrade tables, tells the owning City to change its look,
 * and fires a camp-changed event. UnderAttack removes one troop per hit and hands the city to the
 * attacker's camp when the count drops below zero.
 */
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class CityData : EntityData
    {
        public int CityId;
        public int PointId;
        public City Owner { get; set; }

        /// <summary>
        /// Starts at int.MaxValue, so the first real camp assignment counts as a change and loads
        /// the limits.
        /// </summary>
        private int _camp = int.MaxValue;
        public int CampId {
            get { return _camp; }
            set {
                if (_camp != value)
                {
                    int oldCamp = _camp;
                    _camp = value;
                    CampChanged(oldCamp, value);
                }
            }
        }
        /// <summary>
        /// Reads floor the garrison, and writes store a whole number, so ArmyNum-- on 7.6 stores 6
        /// and the fraction is lost.
        /// </summary>
        public int ArmyNum {
            get
            {
                return GetArmy();
            }
            set
            {
                garrison = value;
            }
        }
        public float Increase;
        public int Limite;
        private float garrison;

        public CityData(int entityId, int typeId) : base(entityId, typeId)
        {
        }

        public int GetArmy()
        {
            return Mathf.FloorToInt(garrison);
        }
        /// <summary>
        /// хЗ║хЕ╡
        /// </summary>
        public void Spawn()
        {
            // Growth stops at Limite: with Limite 20, Increase 0.5 and garrison 19.8, the result
            // is 20.
            if (GetArmy() < Limite)
            {
                garrison = Mathf.Clamp(garrison + Increase, 0f, Limite);
            }
        }

        public void Expedition(int num)
        {
            // Clamps at zero, so 3 troops minus 5 leaves 0.
            if (ArmyNum <= 0)
            {
                return;
            }
            ArmyNum -= num;
            if (ArmyNum <= 0)
            {
                ArmyNum = 0;
            }
        }

        public void EnterOne()
        {
            ArmyNum++;
        }
        /// <summary>
        /// швлцФ╗хЗ╗ф║Ж
        /// </summary>
        public void UnderAttack(int camp)
        {
            // Each hit costs one troop, and dropping below zero means capture: 0 troops hit once
            // gives -1, the camp switches and the garrison becomes 1.
            ArmyNum--;
            if (ArmyNum < 0)
            {
                // The capture sound plays only when camp 0 loses or gains the city, and only if
                // the sound setting is on.
                if (CampId == 0 || camp == 0)
                {
                    if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                    {
                        string soundAssetName = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(4).AudioName);
                        GameEntry.Sound.PlaySound(soundAssetName, "UI");
                    }

                }
                CampId = camp;
                ArmyNum = Mathf.Abs(ArmyNum);
            }

        }

        private void CampChanged(int oldCamp, int newCamp)
        {
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            int id = game.CurrentStageId;
            TBLevel level = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(id);

            IDataTable<TBLevelMap> mapTable = GameEntry.DataTable.GetDataTable<TBLevelMap>();
            IDataTable<TBUpgrade> upgradeTable = GameEntry.DataTable.GetDataTable<TBUpgrade>();
            var mapData = mapTable.GetDataRow(CityId);

            // Camp -1 uses the level's neutral army cap and AI growth, camp 0 uses the game's
            // upgrade row, and other camps use the AI city level. Slot2Value is in thousandths, so
            // 500 gives 0.5 troops per tick.
            if (newCamp == -1)
            {
                TBUpgrade upGrade = upgradeTable.GetDataRow(level.AICityLevel);
                Limite = level.NeutralCityArmy;
                Increase = upGrade.Slot2Value / 1000f;
            }
            else if (newCamp == 0)
            {
                var autoIncrease = upgradeTable.GetDataRow(game.IncreaseId);
                var amryLevel = upgradeTable.GetDataRow(game.AmryNumId);
                Limite = level.CityArmyMax;
                Increase = autoIncrease.Slot2Value / 1000f;
            }
            else
            {
                TBUpgrade upGrade = upgradeTable.GetDataRow(level.AICityLevel);
                TBUpgrade amryLevel = upgradeTable.GetDataRow(level.AIArmyLevel);
                Limite = level.CityArmyMax;
                Increase = upGrade.Slot2Value / 1000f;
            }

            // Owner is null until City.OnShow links it, so a camp set before that only updates
            // data and fires the event.
            if (Owner != null)
            {
                Owner.ChangeLook(newCamp);
            }
            GameEntry.Event.Fire(this, CampChangedEventArgs.Create(oldCamp, newCamp));
        }

        public void ChangeCityMod(int campId)
        {
            if (Owner != null)
            {
                Owner.ChangeLook(campId);
            }
        }
    }
}
