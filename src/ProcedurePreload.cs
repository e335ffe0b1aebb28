/*
 * Entrance procedure that prepares a session. On entry it opens the LoadingPanel form, loads the
 * eight data tables, requests two assets per TBShop row and, on a first run, writes default player
 * settings. Each asset callback appends to a static list, and OnUpdate switches to ProcedureMain
 * once the two lists together hold as many entries as were requested. The lists are reset on each
 * entry and remain readable by other code after the switch.
 */
using System;
using System.Collections.Generic;
using GameFramework.Procedure;
using GameFramework.Resource;
using Newtonsoft.Json;
using UnityEngine;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace PrivoNix
{
    /// <summary>
    /// A shop item's model, by its Prefab name.
    /// </summary>
    public class PrefabData
    {
        public string name;
        public GameObject obj;
    }

    /// <summary>
    /// A shop item's icon, by its Prefab name.
    /// </summary>
    public class ImageData
    {
        public string name;
        public Sprite sprite;
    }

    /// <summary>
    /// Entrance procedure: shows the loading bar, loads the data tables and the shop's models and
    /// icons, writes the first run's player data, then hands over to ProcedureMain.
    /// </summary>
    public class ProcedurePreload : ProcedureBase
    {
        /// <summary>
        /// Filled by the load callbacks in the order they fire, not in shop order, so entries are
        /// looked up by name.
        /// </summary>
        public static List<PrefabData> m_PrefabData = new List<PrefabData>();
        public static List<ImageData> m_ImageData = new List<ImageData>();

        private static readonly Type[] DataRowTypes = new Type[]
        {
            typeof(TBLevel), typeof(TBLevelMap), typeof(TBUpgrade), typeof(TBPropColor),
            typeof(TBShop), typeof(TBAudio), typeof(TBAI), typeof(TBConst),
        };

        /// <summary>
        /// Two requests per shop row, a model and an icon: 5 rows give 10, and OnUpdate waits until
        /// 10 entries have arrived.
        /// </summary>
        private int m_AssetCount;

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("LoadingPanel"), Constant.UIGroupNames.TipGroup);
            foreach (Type dataRowType in DataRowTypes)
            {
                // TBShop and TBLevel rows are read later in this same call, which needs each table
                // to be ready when LoadDataTable returns, as it is with the DataTableComponent
                // here.
                GameEntry.DataTable.LoadDataTable(dataRowType, dataRowType.Name);
            }
            // Fresh lists on each entry, so a second pass does not count assets from the first
            // pass.
            m_PrefabData = new List<PrefabData>();
            m_ImageData = new List<ImageData>();
            TBShop[] shopRows = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
            m_AssetCount = shopRows.Length * 2;
            foreach (TBShop row in shopRows)
            {
                // One Prefab name keys both assets: Entities/<name>.prefab for the model and
                // UI/Atlas/ShopPanel/<name>.png for the icon.
                string name = row.Prefab;
                GameEntry.Resource.LoadAsset(AssetUtility.GetEntityAsset(name), new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) => m_PrefabData.Add(new PrefabData { name = name, obj = (GameObject)asset })));
                GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("ShopPanel/" + name), new LoadAssetCallbacks(
                    (assetName, asset, duration, userData) => m_ImageData.Add(new ImageData { name = name, sprite = (Sprite)asset })));
            }
            // Player.Stage marks an earlier run; when it is present, the saved player data is kept
            // as it is.
            if (!GameEntry.Setting.HasSetting("Player.Stage"))
            {
                ProducePlayerData();
            }
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // With no shop rows the target is 0, so the switch happens on the first update.
            if (m_PrefabData.Count + m_ImageData.Count >= m_AssetCount)
            {
                ChangeState<ProcedureMain>(procedureOwner);
            }
        }

        /// <summary>
        /// Writes the defaults of a new player: the first stage, level 1 of every upgrade, and the
        /// first building, army and colour of the shop, owned and equipped.
        /// </summary>
        public void ProducePlayerData()
        {
            PlayerData playerData = new PlayerData();
            playerData.SetPlayerGold(200);
            playerData.SetPlayerLevel(1);
            playerData.SetPlayerArmyCount(1);
            playerData.SetPlayerArmysAddSpeed(1);
            playerData.SetPlayerOutlineGold(1);
            // The first TBLevel row in file order is the starting stage.
            GameEntry.Setting.SetInt("Player.Stage", GameEntry.DataTable.GetDataTable<TBLevel>().GetAllDataRows()[0].Id);
            GameEntry.Setting.SetInt("Player.Pieces", 0);
            TBShop[] shopRows = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
            // Takes the first row of each of item types 1, 2 and 3 in file order; the building and
            // army are stored by name, and the colour as the integer its Prefab string parses to.
            string building = Array.Find(shopRows, r => r.ItemType == 1).Prefab;
            string army = Array.Find(shopRows, r => r.ItemType == 2).Prefab;
            string color = Array.Find(shopRows, r => r.ItemType == 3).Prefab;
            GameEntry.Setting.SetString("Player.Buliding", building);
            GameEntry.Setting.SetString("Player.Army", army);
            playerData.SetPlayerArmyColor(int.Parse(color));
            // Each list starts as a one-entry JSON array holding the default item, unlocked, with
            // IsGet false.
            playerData.SetPlayerBuildings(JsonConvert.SerializeObject(new List<PlayerBuildings> { new PlayerBuildings { Name = building, IsGet = false, IsUnlock = true } }));
            playerData.SetPlayerArmys(JsonConvert.SerializeObject(new List<PlayerArmys> { new PlayerArmys { Name = army, IsGet = false, IsUnlock = true } }));
            playerData.SetPlayerArmyColors(JsonConvert.SerializeObject(new List<PlayerArmyColors> { new PlayerArmyColors { Name = color, IsGet = false, IsUnlock = true } }));
            GameEntry.Setting.SetBool("Player.Music", true);
            GameEntry.Setting.SetBool("Player.SoundEffect", true);
            GameEntry.Setting.SetBool("Player.Shock", true);
        }
    }
}
