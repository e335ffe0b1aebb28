/*
 * Runs a shop screen that lists unlockable army, building and color items, equips or unlocks them,
 * and plays a looping preview in a separately loaded scene. OnOpen reads the unlock lists and
 * current choices from settings and starts loading the scene; the scene-load success event then
 * calls Refrech, which finds the scene objects, spawns maxArmy soldiers and starts the StartBattle
 * coroutine. StartBattle moves soldiers from buttlesCache to buttlesUsed in groups of up to five,
 * OnUpdate advances the flying ones each frame, and EnterOne returns them to the cache, which
 * starts the height and saturation tweens and the next round from the other side. Item clicks
 * change NowCity, NowArmy or NowColor, write them back to settings and repaint the preview through
 * the shared colLeft and colRight colors; a locked item goes through a rewarded ad whose result
 * VideoGet handles.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using GameFramework.Resource;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using MelneTec;

namespace PrivoNix
{
    /// <summary>
    /// Derives from UGuiForm, so the UI framework drives it through OnInit, OnOpen, OnUpdate and
    /// OnClose; every other entry point is a button handler, a coroutine, or EnterOne.
    /// </summary>
    public class ShopPanel : UGuiForm
    {
        /// <summary>
        /// Each item entry is created at fromScale and tweened with DOScale to toScale over scaleTm
        /// seconds, so with the defaults it grows from half size to full size in 0.1 s.
        /// </summary>
        public float fromScale = 0.5f;
        public float toScale = 1f;
        public float scaleTm = 0.1f;

        /// <summary>
        /// The three tab buttons must each have children named "MoRen", "Select" and "tisi",
        /// because Choose looks them up by name and would throw on a missing one.
        /// </summary>
        public GameObject ArmyBtn;
        public GameObject CityBtn;
        public GameObject ColorBtn;
        /// <summary>
        /// Content is the parent for item entries and Item is the template cloned for each one; the
        /// template needs a Button and the "group/..." children that the Choose* methods look up.
        /// </summary>
        public GameObject Content;
        public GameObject Item;
        public Text m_Gold;

        /// <summary>
        /// Entries of the tab that is currently shown; RemoveItem destroys their GameObjects and
        /// clears the list before another tab is built.
        /// </summary>
        private List<SkinItemData> m_SkinItemDatas;
        /// <summary>
        /// Unlock state per building, army and color, deserialized from settings in OnOpen and
        /// serialized back in VideoGet after an unlock, so the saved JSON tracks IsUnlock changes.
        /// </summary>
        private List<PlayerBuildings> PBS;
        private List<PlayerArmys> PAS;
        private List<PlayerArmyColors> PACS;
        private LoadAssetCallbacks _loadAssetCallbacks;
        public Button btnArmy;
        /// <summary>
        /// Shared lists filled by ProcedurePreload; sprites and prefabs are matched to item names
        /// by plain string equality.
        /// </summary>
        List<ImageData> m_ImageData;
        List<PrefabData> m_PrefabData;
        /// <summary>
        /// Names of the equipped building, army and color. NowColor doubles as a TBPropColor row id
        /// through int.Parse, so it must hold digits or every color lookup throws FormatException.
        /// </summary>
        string NowCity;
        string NowArmy;
        string NowColor;

        bool IsCity;
        bool ISbulid;
        bool IsArmy;
        float time;
        float time1;
        int Count;
        /// <summary>
        /// Scene objects found by name in Refrech. tempPlayerBuild is the building soldiers launch
        /// from and tempArmyBuilding the one they fly to; ShowEndHeight swaps which real building
        /// each points to.
        /// </summary>
        GameObject PlayerMap;
        GameObject ArmyMap;
        GameObject PlayerBuild;
        GameObject ArmyBuilding;
        GameObject tempPlayerBuild;
        GameObject tempArmyBuilding;
        /// <summary>
        /// Instantiated city models placed on the two buildings; OnClose and a building change
        /// destroy and replace them, and each needs a "City" child with a MeshRenderer for
        /// coloring.
        /// </summary>
        GameObject PLayerCity;
        GameObject ArmyCity;
        List<GameObject> Buttlet1;
        List<GameObject> Buttlet2;
        List<GameObject> Buttlet3;
        List<GameObject> Buttlet4;
        /// <summary>
        /// Every soldier instance spawned by Refrech, kept so that army and color changes can
        /// reskin or recolor all of them, whether they are flying or waiting.
        /// </summary>
        List<GameObject> AllButtles;
        /// <summary>
        /// Soldiers waiting to launch (buttlesCache) and soldiers in flight (buttlesUsed);
        /// StartBattle moves entries from the first to the second and EnterOne moves them back.
        /// </summary>
        List<ShopArmyData> buttlesCache;
        List<ShopArmyData> buttlesUsed;
        /// <summary>
        /// Prefab of the equipped army. It must contain a child named exactly like the prefab,
        /// since that child is the mesh that gets colored and swapped.
        /// </summary>
        GameObject ButtleObj;
        Vector3 dir;
        Vector3 dir1;
        bool Ismove;
        bool Move1;
        bool Move2;
        bool Move3;
        bool Move4;

        bool IsLoad;

        /// <summary>
        /// isLeft true means soldiers launch from PlayerBuild; ShowEndHeight toggles it each round.
        /// isBattle only changes which colors a color change paints.
        /// </summary>
        bool isLeft = true;
        bool isBattle;

        /// <summary>
        /// maxHeight is the local Y the city, map and building rise to at full rate; maxArmy is how
        /// many soldiers Refrech spawns and the denominator of the 10f / maxArmy step rate.
        /// </summary>
        [SerializeField] private float tm = 2f;
        [SerializeField] private float maxHeight = 5f;
        [SerializeField] private int maxArmy = 18;

        int tabId;
        /// <summary>
        /// The colLeft colors are the full config colors of the current color row; SetColor derives
        /// the colRight pair from them by keeping hue and value and dropping saturation to MinS.
        /// </summary>
        Color colLeftPlane;
        Color colLeftCity;
        Color colRightPlane;
        Color colRightCity;



        /// <summary>
        /// Remembers the item clicked before a rewarded ad is shown, because the ad callback only
        /// passes a result string and VideoGet reads the item from here.
        /// </summary>
        private SkinItemData _clickedItem;
        /// <summary>
        /// SparkTime, Speed, Height and _angle are loaded from the constant table in Refrech and
        /// passed to each ShopArmyData every frame; _direction is the flat launch direction
        /// computed in StartBattle.
        /// </summary>
        private float SparkTime;
        public float Speed;
        public float Height;
        public float _angle;
        public Vector3 _direction;

        /// <summary>
        /// Duration of the height tweens. It is const so the delayTm field initializer can use it,
        /// which makes the coroutine waits line up with the tweens.
        /// </summary>
        const float moveYTm = 1f;
        int leftArmyNum;
        int rightArmyNum;
        int groutId = -1;

        Vector3 fromCityPos;
        Vector3 toCityPos;
        int _count;

        /// <summary>
        /// spacTm spaces the launch groups 0.25 s apart; delayTm waits one moveYTm before launching
        /// and between height steps.
        /// </summary>
        WaitForSeconds spacTm = new WaitForSeconds(0.25f);
        WaitForSeconds delayTm = new WaitForSeconds(moveYTm);
        /// <summary>
        /// Angle multipliers for the up to five soldiers in a group; with _angle 10 they fly at 0,
        /// -10, 10, -20 and 20 degrees around the straight line, a fan centred on the target.
        /// </summary>
        int[] indexs = new int[] { 0, -1, 1, -2, 2 };

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }
        /// <summary>
        /// Unsubscribes before rebuilding so that later scene loads do not call Refrech again; the
        /// first scene-load success after OnOpen is taken as the shop map being ready.
        /// </summary>
        private void OnLoadSceneSuccess(object sender, GameEventArgs e)
        {
            GameEntry.Event.Unsubscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            Refrech();
        }
        /// <summary>
        /// Matches the failure callback signature of the asset loader and only logs the asset name.
        /// </summary>
        private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+" + assetName);
        }
        /// <summary>
        /// Matches the success callback signature of the asset loader; it rebuilds the preview the
        /// same way the scene-load handler does.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            Refrech();
        }
        /// <summary>
        /// Order here matters: the scene load is only started, so scene objects are not available
        /// yet, and the settings, lists and tab are prepared before the success event calls
        /// Refrech.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            GameEntry.Event.Subscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            // LoadScene is asynchronous; this panel passes itself as user data, and the actual
            // preview is built later in OnLoadSceneSuccess.
            GameEntry.Scene.LoadScene(AssetUtility.GetSceneAsset("Shop_Map"), this);
            DoFadeAction(0f);
            // Resetting tabId to -1 lets the ChooseArmy(true) call below pass its "tab already
            // shown" guard on every open.
            tabId = -1;
            _clickedItem = null;


            // Each of the three settings holds a JSON array that Newtonsoft.Json turns into the
            // PBS, PAS and PACS lists; Choose and the Choose* methods iterate them, so they must
            // deserialize to non-null lists.
            string PlayerBulidings = GameEntry.Setting.GetString("Player.Bulidings");
            PBS = JsonConvert.DeserializeObject<List<PlayerBuildings>>(PlayerBulidings);

            string PlayerArmys = GameEntry.Setting.GetString("Player.Armys");
            PAS = JsonConvert.DeserializeObject<List<PlayerArmys>>(PlayerArmys);

            string PlayerColor = GameEntry.Setting.GetString("Player.ArmyColors");
            PACS = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(PlayerColor);

            // The equipped building, army and color names as plain strings; the army and building
            // names must match prefab names in m_PrefabData.
            NowCity = GameEntry.Setting.GetString("Player.Buliding");
            NowArmy = GameEntry.Setting.GetString("Player.Army");
            NowColor = GameEntry.Setting.GetString("Player.ArmyColor");
            // Pins the panel at the origin of its parent so it opens in the same place each time.
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            m_SkinItemDatas = new List<SkinItemData>();
            // The listener is added on every open; Leave clears it with RemoveAllListeners.
            btnArmy.onClick.AddListener(() =>
            {
                ChooseArmy();
            });
            m_ImageData = ProcedurePreload.m_ImageData;
            m_PrefabData = ProcedurePreload.m_PrefabData;

            // Opens the army tab first; passing true skips the click sound that a real button
            // press plays.
            ChooseArmy(true);
            int Gold = GameEntry.Setting.GetInt("Player.Gold");
            m_Gold.text = Gold.ToString();
            time = 0;
            time1 = 0;
            Count = 1;
            Move1 = false;
            Move2 = false;
            Move3 = false;
            Move4 = false;
            // The four Buttlet lists are created empty here; OnClose destroys whatever they hold.
            Buttlet1 = new List<GameObject>();
            Buttlet2 = new List<GameObject>();
            Buttlet3 = new List<GameObject>();
            Buttlet4 = new List<GameObject>();
            IsLoad = true;
        }
        /// <summary>
        /// Stops the coroutines first so StartBattle, StartChangeHeight and ShowEndHeight cannot
        /// touch objects destroyed below, then removes item entries, the Buttlet objects and both
        /// city models.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            StopAllCoroutines();
            RemoveItem();
            if (Buttlet1 != null)
            {
                for (int i = 0; i < Buttlet1.Count; i++)
                {
                    Destroy(Buttlet1[i].gameObject);
                }
                Buttlet1.Clear();
            }
            if (Buttlet2 != null)
            {
                for (int i = 0; i < Buttlet2.Count; i++)
                {
                    Destroy(Buttlet2[i].gameObject);
                }
                Buttlet2.Clear();
            }
            if (Buttlet3 != null)
            {
                for (int i = 0; i < Buttlet3.Count; i++)
                {
                    Destroy(Buttlet3[i].gameObject);
                }
                Buttlet3.Clear();
            }
            if (Buttlet4 != null)
            {
                for (int i = 0; i < Buttlet4.Count; i++)
                {
                    Destroy(Buttlet4[i].gameObject);
                }
                Buttlet4.Clear();
            }

            if (PLayerCity != null)
            {
                Destroy(PLayerCity);
            }
            if (ArmyCity != null)
            {
                Destroy(ArmyCity);
            }
        }
        /// <summary>
        /// Steps every soldier in flight each frame toward toCityPos with an arc height of Height
        /// plus the launching building's local Y, along with SparkTime and Speed from the constant
        /// table.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (buttlesUsed != null && buttlesUsed.Count > 0)
            {
                for (int i = 0; i < buttlesUsed.Count; i++)
                {
                    // The bound is checked again inside the loop because EnterOne removes entries
                    // from buttlesUsed, so the list can be shorter than when the loop started.
                    if(i < buttlesUsed.Count)
                    {
                        if (buttlesUsed[i] != null)
                        {
                            buttlesUsed[i].Update(toCityPos, Height + tempPlayerBuild.transform.localPosition.y, SparkTime, Speed, elapseSeconds, realElapseSeconds);
                        }
                    }
                }
            }
        }

        #region 改变背景高度

        /// <summary>
        /// Tweens the launching player side down or up and moves its map and city saturation
        /// between MinS and MaxS of the current color row; the rate argument only feeds h.
        /// </summary>
        private void CalcHeightRemoveArmy(float rate)
        {
            int _colorId = int.Parse(NowColor);

            IDataTable<TBPropColor> colorTable = GameEntry.DataTable.GetDataTable<TBPropColor>();
            TBPropColor ItemColorConfig = colorTable.GetDataRow(_colorId);

            // h is maxArmy times rate capped at maxArmy; it is computed but the tweens below use
            // fixed targets.
            float h = Mathf.Min(maxArmy * rate, maxArmy);

            if (isLeft)
            {
                // Left branch: city, map and building sink to local Y 0 over one second while
                // _fromH runs from maxHeight to 0, so the rate and saturation fall from 1 to 0.
                PLayerCity.transform.DOLocalMoveY(0f, moveYTm);
                PlayerMap.transform.DOLocalMoveY(0f, moveYTm);
                PlayerBuild.transform.DOLocalMoveY(0f, moveYTm);
                float _fromH = maxHeight;
                float _toH = 0;
                // DOTween.To animates the captured local _fromH; the OnUpdate callback reads it
                // each tween step to recompute both colors.
                DOTween.To(() => _fromH, x => _fromH = x, _toH, 1f).OnUpdate(() =>
                {
                    float _rate = _fromH / maxHeight;
                    _rate = Mathf.Clamp(_rate, 0f, 1f);


                    // Only saturation changes: hue and value are taken from colLeftCity and
                    // colLeftPlane and fed back into HSVToRGB.
                    Color.RGBToHSV(colLeftCity, out float inH, out float inS, out float inV);
                    // Config MinS and MaxS are percentages, so the sum is divided by 100; with
                    // MinS 20, MaxS 80 and a rate of 0.5 the saturation is (20 + 0.5 * 60) / 100 =
                    // 0.5.
                    float citySaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                    Color cityColor = Color.HSVToRGB(inH, citySaturation, inV);


                    Color.RGBToHSV(colLeftPlane, out float inH1, out float inS1, out float inV1);
                    float planeSaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                    Color planeColor = Color.HSVToRGB(inH1, planeSaturation, inV1);

                    int count = PlayerMap.GetComponent<MeshRenderer>().materials.Length;

                    for (int i = 0; i < count; i++)
                    {
                        // Renderer.materials returns instanced copies whose names end in "
                        // (Instance)", so the map's recolorable slot is found by that full name.
                        if (PlayerMap.GetComponent<MeshRenderer>().materials[i].name.Equals("Unoccupied (Instance)"))
                        {
                            PlayerMap.GetComponent<MeshRenderer>().materials[i].color = planeColor;
                            PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = cityColor;
                        }
                    }


                });
            }
            else
            {
                // Right branch: rises to maxHeight in half a second while _fromH tweens from 0 to
                // 1.8, so with maxHeight 5 the rate ends at 0.36 and saturation at MinS plus 36
                // percent of the span.
                PLayerCity.transform.DOLocalMoveY(maxHeight, moveYTm / 2f);
                PlayerMap.transform.DOLocalMoveY(maxHeight, moveYTm / 2f);
                PlayerBuild.transform.DOLocalMoveY(maxHeight, moveYTm / 2f);

                float _fromH = 0;
                float _toH = maxHeight;
                DOTween.To(() => _fromH, x => _fromH = x, 1.8f, moveYTm / 2f).OnUpdate(() =>
                {
                    float _rate = _fromH / maxHeight;
                    _rate = Mathf.Clamp(_rate, 0f, 1f);

                    Color.RGBToHSV(colLeftCity, out float inH, out float inS, out float inV);
                    float citySaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                    Color cityColor = Color.HSVToRGB(inH, citySaturation, inV);


                    Color.RGBToHSV(colLeftPlane, out float inH1, out float inS1, out float inV1);
                    float planeSaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                    Color planeColor = Color.HSVToRGB(inH1, planeSaturation, inV1);


                    int count = PlayerMap.GetComponent<MeshRenderer>().materials.Length;

                    for (int i = 0; i < count; i++)
                    {
                        if (PlayerMap.GetComponent<MeshRenderer>().materials[i].name.Equals("Unoccupied (Instance)"))
                        {

                            PlayerMap.GetComponent<MeshRenderer>().materials[i].color = planeColor;
                            break;
                        }
                    }
                    PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = cityColor;
                });


            }

        }

        /// <summary>
        /// Raises or lowers one side's city, map and building to maxHeight * rate and ramps its map
        /// and city saturation from oldRate to rate. isTo true picks the side soldiers launch from,
        /// false the other side, whichever way isLeft points.
        /// </summary>
        private void CalcHeightAddArmy(bool isTo, float rate, float oldRate)
        {
            GameObject _mapGo;
            GameObject _cityGo;
            GameObject _buildGo;
            int _colorId = int.Parse(NowColor);

            IDataTable<TBPropColor> colorTable = GameEntry.DataTable.GetDataTable<TBPropColor>();
            TBPropColor ItemColorConfig = colorTable.GetDataRow(_colorId);

            // Target height capped at maxHeight; with maxArmy 18 and maxHeight 5, rate 10/18 gives
            // about 2.78, rate 1 gives 5 and rate 0 gives 0.
            float h = Mathf.Min(maxHeight * rate, maxHeight);

            if(isLeft)
            {
                if (isTo)
                {
                    _cityGo = PLayerCity;
                    _mapGo = PlayerMap;
                    _buildGo = PlayerBuild;
                }
                else
                {
                    _cityGo = ArmyCity;
                    _mapGo = ArmyMap;
                    _buildGo = ArmyBuilding;
                }
            }
            else
            {
                if (isTo)
                {
                    _cityGo = ArmyCity;
                    _mapGo = ArmyMap;
                    _buildGo = ArmyBuilding;
                }
                else
                {
                    _cityGo = PLayerCity;
                    _mapGo = PlayerMap;
                    _buildGo = PlayerBuild;
                }
            }


            // All three objects tween to the same local Y over moveYTm, so they move together.
            _cityGo.transform.DOLocalMoveY(h, moveYTm);
            _mapGo.transform.DOLocalMoveY(h, moveYTm);
            _buildGo.transform.DOLocalMoveY(h, moveYTm);

            // The tween runs in height units, from oldRate * maxHeight to rate * maxHeight, and is
            // divided back by maxHeight to get the rate used for saturation.
            float valOld = oldRate * maxHeight;
            float valNew = rate * maxHeight;
            DOTween.To(() => valOld, x => valOld = x, valNew, moveYTm).OnUpdate(() =>
            {
                float _rate = valOld / maxHeight;
                // Capped at 0.99 rather than 1, so this path never quite reaches MaxS saturation.
                _rate = Mathf.Clamp(_rate, 0f, 0.99f);


                // Both sides take hue and value from the left colors, so only saturation
                // distinguishes the launching side from the receiving side.
                Color.RGBToHSV(colLeftCity, out float inH, out float inS, out float inV);
                float citySaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                Color cityColor = Color.HSVToRGB(inH, citySaturation, inV);


                Color.RGBToHSV(colLeftPlane, out float inH1, out float inS1, out float inV1);
                float planeSaturation = (ItemColorConfig.MinS + _rate * (ItemColorConfig.MaxS - ItemColorConfig.MinS)) / 100f;
                Color planeColor = Color.HSVToRGB(inH1, planeSaturation, inV1);


                int count = _mapGo.GetComponent<MeshRenderer>().materials.Length;

                for (int i = 0; i < count; i++)
                {
                    // Only the first material named "Unoccupied (Instance)" is recolored; the
                    // break stops at the first match.
                    if (_mapGo.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                    {
                        _mapGo.GetComponent<MeshRenderer>().materials[i].color = planeColor;
                        break;
                    }
                }
                // The city model has to keep a child named "City" with a MeshRenderer, or Find
                // returns null and this line throws.
                _cityGo.transform.Find("City").GetComponent<MeshRenderer>().material.color = cityColor;
            });
        }

        #endregion
        #region 生成
        /// <summary>
        /// Builds the preview once the shop scene is loaded: new soldier lists, scene lookups,
        /// constants, soldiers, cities and colors, then a reset and the first StartBattle round.
        /// </summary>
        public void Refrech()
        {
            AllButtles = new List<GameObject>();
            buttlesCache = new List<ShopArmyData>();
            buttlesUsed = new List<ShopArmyData>();
            // GameObject.Find only finds active objects, so these four named objects must exist
            // and be active in the loaded scene.
            PlayerBuild = GameObject.Find("PlayerBuilding");
            PlayerMap = GameObject.Find("PlayerMap");
            ArmyBuilding = GameObject.Find("ArmyBuilding");
            ArmyMap = GameObject.Find("ArmyMap");

            // Each round starts from the left side, so the temp references begin as the real
            // buildings.
            tempPlayerBuild = PlayerBuild;
            tempArmyBuilding = ArmyBuilding;

            IDataTable<TBConst> constTable = GameEntry.DataTable.GetDataTable<TBConst>();
            bool parseResult = false;

            // float.TryParse writes 0 into the out field on failure, so each parse is followed by
            // a fallback: 0.8 for SparkTime (row 3), 8 for Speed (row 1), 8 for Height (row 4) and
            // 10 for _angle (row 2).
            var sparkTimeRow = constTable.GetDataRow(3);
            parseResult = float.TryParse(sparkTimeRow.ConfigValue, out SparkTime);
            SparkTime = parseResult ? SparkTime : 0.8f;

            var speedRow = constTable.GetDataRow(1);
            parseResult = float.TryParse(speedRow.ConfigValue, out Speed);
            Speed = parseResult ? Speed : 8f;

            var heightRow = constTable.GetDataRow(4);
            parseResult = float.TryParse(heightRow.ConfigValue, out Height);
            Height = parseResult ? Height : 8f;



            var angleRow = constTable.GetDataRow(2);
            parseResult = float.TryParse(angleRow.ConfigValue, out _angle);
            _angle = parseResult ? _angle : 10f;
            TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));

            // colLeftCity is first set from SoldierColor; the material loop below replaces it with
            // CityColor when the map slot is found.
            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.SoldierColor, out colLeftCity);


            // Picks the prefab named like NowArmy; with no match ButtleObj keeps its previous
            // value.
            for (int i = 0; i < m_PrefabData.Count; i++)
            {
                if (m_PrefabData[i].name == NowArmy)
                {
                    ButtleObj = m_PrefabData[i].obj;
                    break;
                }
            }
            // dir is the normalized line from the player building to the army building.
            dir = (ArmyBuilding.transform.position - PlayerBuild.transform.position).normalized;
            // Spawns maxArmy soldiers, 18 by default, all parented beside PlayerBuild and placed 5
            // units above the launch building. Each is wrapped in a ShopArmyData bound to this
            // panel and colored through the child named after the prefab.
            for (int i = 0; i < maxArmy; i++)
            {
                GameObject tank = Instantiate(ButtleObj, PlayerBuild.transform.parent);
                tank.transform.localPosition = tempPlayerBuild.transform.localPosition + new Vector3(0f, 5f, 0f);
                buttlesCache.Add(new ShopArmyData(tank, this));
                AllButtles.Add(tank);
                ColorUtility.TryParseHtmlString("#" + ItemColorConfig.SoldierColor, out Color soldierColor);
                tank.transform.Find(ButtleObj.name).GetComponent<MeshRenderer>().material.color = soldierColor;
            }
            // Both sides get an instance of the same city prefab, each placed on its own building.
            for (int i = 0; i < m_PrefabData.Count; i++)
            {
                if (NowCity == m_PrefabData[i].name)
                {
                    PLayerCity = Instantiate(m_PrefabData[i].obj);
                    PLayerCity.transform.parent = PlayerBuild.transform.parent;
                    PLayerCity.transform.position = PlayerBuild.transform.position;
                    ArmyCity = Instantiate(m_PrefabData[i].obj);
                    ArmyCity.transform.parent = ArmyBuilding.transform.parent;
                    ArmyCity.transform.position = ArmyBuilding.transform.position;
                    break;
                }
            }
            // The color row is read again, then the left side gets the full PlaneColor and
            // CityColor while SetColor derives the right pair from them.
            ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
            Debug.Log(ItemColorConfig.PlaneColor);
            for (int i = 0; i < PlayerMap.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (PlayerMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                {
                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.PlaneColor, out colLeftPlane);
                    PlayerMap.GetComponent<MeshRenderer>().materials[i].color = colLeftPlane;
                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);
                    PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                    // SetColor must run after colLeftCity and colLeftPlane are set and before the
                    // ArmyMap loop uses colRightPlane and colRightCity; if no slot matches, the
                    // right colors keep whatever the last SetColor call left.
                    SetColor();
                    break;
                }
            }
            for (int i = 0; i < ArmyMap.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (ArmyMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                {
                    ArmyMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                    ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                    break;
                }
            }

            // ReStartBattle resets side and counters before the coroutine starts; the coroutine is
            // started by name, which StopAllCoroutines also stops.
            ReStartBattle();
            StartCoroutine("StartBattle");
        }

        /// <summary>
        /// One launch round: fixes the start and end points, waits one second, then sends soldiers
        /// from the cache toward the target in groups of up to five, 0.25 s apart, until the cache
        /// is empty.
        /// </summary>
        private IEnumerator StartBattle()
        {
            // Both endpoints use the buildings' local X and Z but the constant Height as Y, so
            // every soldier starts and aims at the same height.
            fromCityPos = new Vector3(tempPlayerBuild.transform.localPosition.x, Height, tempPlayerBuild.transform.localPosition.z);
            toCityPos = new Vector3(tempArmyBuilding.transform.localPosition.x, Height, tempArmyBuilding.transform.localPosition.z);
            yield return delayTm;

            int _groupId = 0;
            // ProjectOnPlane removes the vertical part before normalizing, so the fan rotation
            // below turns in the horizontal plane only.
            _direction = (tempArmyBuilding.transform.position - tempPlayerBuild.transform.position);
            _direction = Vector3.ProjectOnPlane(_direction, Vector3.up);
            _direction.Normalize();

            while (buttlesCache.Count > 0)
            {
                ++_groupId;
                // Group size is the smaller of 5 and the soldiers left; with 18 soldiers the
                // groups are 5, 5, 5 and 3 under group ids 1 to 4.
                _count = buttlesCache.Count >= 5 ? 5 : buttlesCache.Count;
                
                for (var i = 0; i < _count; i++)
                {
                    // AngleAxis around world up rotates the straight direction by the multiplier
                    // from indexs; soldier i of a group gets indexs[i] * _angle degrees.
                    Vector3 _newDir = Quaternion.AngleAxis(indexs[i] * _angle, Vector3.up) * _direction;
                    // Always takes the front of the cache, so soldiers launch in the order they
                    // were returned.
                    ShopArmyData _data = buttlesCache[0];
                    _data._groupId = _groupId;
                    _data.MoveDir = _newDir;
                    _data.MoveDir1 = _direction;
                    buttlesUsed.Add(_data);
                    buttlesCache.RemoveAt(0);
                    _data.SetStart(fromCityPos);
                }
                // The launching side starts its height change as the second group leaves, not when
                // the first one does.
                if (_groupId == 2)
                {
                    StartCoroutine("StartChangeHeight");
                }

                yield return spacTm;
            }
        }

        /// <summary>
        /// Two-step change on the launching side: down to 10/maxArmy of maxHeight with saturation
        /// ramping from full, then after 1.1 s down to 0 and MinS. With maxArmy 18 and maxHeight 5
        /// the first step lands at about 2.78.
        /// </summary>
        private IEnumerator StartChangeHeight()
        {
            float rate = 10f / maxArmy;
            CalcHeightAddArmy(true, rate, 1F);
            // 1.1 s is slightly longer than the one-second tween, so the second tween starts after
            // the first one has finished.
            yield return new WaitForSeconds(1.1f);

            float _oldRate = 10f / maxArmy;
            CalcHeightAddArmy(true, 0f, _oldRate);
        }

        /// <summary>
        /// Derives the receiving-side colors: hue and value come from the left colors and
        /// saturation is fixed at MinS / 100, so MinS 30 gives a saturation of 0.3.
        /// </summary>
        private void SetColor()
        {
            int _colorId = int.Parse(NowColor);
            IDataTable<TBPropColor> colorTable = GameEntry.DataTable.GetDataTable<TBPropColor>();
            TBPropColor ItemColorConfig = colorTable.GetDataRow(_colorId);

            Color.RGBToHSV(colLeftCity, out float inH, out  float inS, out float inV);

            float citySaturation = ItemColorConfig.MinS / 100f;
            colRightCity = Color.HSVToRGB(inH, citySaturation, inV);

            Color.RGBToHSV(colLeftPlane, out float inH1, out float inS1, out float inV1);
            float planeSaturation = ItemColorConfig.MinS / 100f;
            colRightPlane = Color.HSVToRGB(inH1, planeSaturation, inV1);
        }




        #endregion

        /// <summary>
        /// Shows the army tab. isStart true skips the click sound; a repeat click on the active tab
        /// (tabId 1) returns before anything is rebuilt.
        /// </summary>
        public void ChooseArmy(bool isStart = false)
        {
            if (!isStart)
            {
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);  // 拿取按钮音效
                    PlayUISound(soundInfo.AudioName);
                }
            }
            if (tabId == 1)
            {
                return;
            }
            else
            {
                tabId = 1;
            }

            // Old entries are destroyed before the tab buttons are updated and the new list is
            // built.
            RemoveItem();
            Choose(1);
            // The army icons are tinted with the current CityColor, and SetColor keeps the
            // right-side colors consistent with it.
            TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);

            SetColor();

            for (int i = 0; i < PAS.Count; i++)
            {
                // One entry per PAS row. SD is declared inside the loop, so each click listener
                // captures its own item, not the last one.
                GameObject go = Instantiate(Item, Content.transform);
                SkinItemData SD = new SkinItemData();
                SD.EnityGb = go;
                SD.Name = PAS[i].Name;
                SD.isUnlock = PAS[i].IsUnlock;
                SD.EnityGb.transform.localScale = new Vector3(fromScale, fromScale, 1f);
                SD.EnityGb.SetActive(true);
                // ItemClass 2 marks army entries; OnClickItemBtn and VideoGet branch on 1 for
                // buildings, 2 for armies and 3 for colors.
                SD.ItemClass = 2;
                SD.EnityGb.transform.DOScale(toScale, scaleTm);
                // The icon is the preloaded sprite with the same name as the item; with no match
                // the template's default image stays.
                for (int j = 0; j < m_ImageData.Count; j++)
                {
                    if (SD.Name == m_ImageData[j].name)
                    {
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().sprite = m_ImageData[j].sprite;
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().color = colLeftCity;
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().SetNativeSize();
                        break;
                    }
                }
                // The entry for the equipped army shows both the "choose" and "Choose" highlight
                // children.
                if (PAS[i].Name == NowArmy)
                {
                    SD.IsEquipp = true;
                }
                else
                {
                    SD.IsEquipp = false;
                }
                if (SD.IsEquipp)
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(true);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(true);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(false);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(false);
                }
                // The "unlock" child is the locked overlay: shown while the item is still locked,
                // hidden once it is unlocked.
                if (SD.isUnlock)
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(false);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(true);
                }

                if (SD.EnityGb != null)
                {
                    SD.EnityGb.GetComponent<Button>().onClick.AddListener(() => { OnClickItemBtn(SD); });
                    m_SkinItemDatas.Add(SD);
                }
            }
        }

        /// <summary>
        /// Shows the building tab using PBS, with ItemClass 1, icons tinted with CityColor and
        /// scaled to 0.4 after SetNativeSize; a repeat click on tab 2 returns early.
        /// </summary>
        public void ChooseBuilding()
        {
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);  // 拿取按钮音效
                PlayUISound(soundInfo.AudioName);
            }
            if (tabId == 2)
            {
                return;
            }
            else
            {
                tabId = 2;
            }

            RemoveItem();
            Choose(2);
            TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);

            SetColor();
            for (int i = 0; i < PBS.Count; i++)
            {
                GameObject go = Instantiate(Item, Content.transform);
                SkinItemData SD = new SkinItemData();
                SD.EnityGb = go;
                SD.EnityGb.transform.localScale = new Vector3(fromScale, fromScale, 1f);
                SD.EnityGb.SetActive(true);
                SD.Name = PBS[i].Name;
                SD.isUnlock = PBS[i].IsUnlock;
                SD.ItemClass = 1;
                SD.EnityGb.transform.DOScale(toScale, scaleTm);
                for (int j = 0; j < m_ImageData.Count; j++)
                {
                    if (SD.Name == m_ImageData[j].name)
                    {
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().sprite = m_ImageData[j].sprite;
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().color = colLeftCity;
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().SetNativeSize();
                        SD.EnityGb.transform.Find("group/tool").GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 0.4f);
                        break;
                    }
                }
                if (PBS[i].Name == NowCity)
                {
                    SD.IsEquipp = true;
                }
                else
                {
                    SD.IsEquipp = false;
                }
                if (SD.IsEquipp)
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(true);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(true);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(false);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(false);
                }

                if (SD.isUnlock)
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(false);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(true);
                }
                if (SD.EnityGb != null)
                {
                    SD.EnityGb.GetComponent<Button>().onClick.AddListener(() => { OnClickItemBtn(SD); });
                }
                m_SkinItemDatas.Add(SD);

            }
        }

        /// <summary>
        /// Shows the color tab using PACS, with ItemClass 3; icons keep the sprite's own colors,
        /// and the equipped entry is the one whose name equals NowColor.
        /// </summary>
        public void ChooseColor()
        {
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);  // 拿取按钮音效
                PlayUISound(soundInfo.AudioName);
            }
            if (tabId == 3)
            {
                return;
            }
            else
            {
                tabId = 3;
            }

            RemoveItem();
            Choose(3);

            for (int i = 0; i < PACS.Count; i++)
            {
                GameObject go = Instantiate(Item, Content.transform);
                SkinItemData SD = new SkinItemData();
                SD.EnityGb = go;
                SD.Name = PACS[i].Name;
                SD.isUnlock = PACS[i].IsUnlock;
                SD.EnityGb.transform.localScale = new Vector3(fromScale, fromScale, 1f);
                SD.EnityGb.SetActive(true);
                SD.ItemClass = 3;
                SD.EnityGb.transform.DOScale(toScale, scaleTm);
                for (int j = 0; j < m_ImageData.Count; j++)
                {
                    if (SD.Name == m_ImageData[j].name)
                    {
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().sprite = m_ImageData[j].sprite;
                        SD.EnityGb.transform.Find("group/tool").GetComponent<Image>().SetNativeSize();
                        break;
                    }
                }
                if (PACS[i].Name == NowColor)
                {
                    SD.IsEquipp = true;
                }
                else
                {
                    SD.IsEquipp = false;
                }
                if (SD.IsEquipp)
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(true);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(true);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/choose").gameObject.SetActive(false);
                    SD.EnityGb.transform.Find("group/Choose").gameObject.SetActive(false);
                }

                if (SD.isUnlock)
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(false);
                }
                else
                {
                    SD.EnityGb.transform.Find("group/unlock").gameObject.SetActive(true);
                }

                if (SD.EnityGb != null)
                {
                    SD.EnityGb.GetComponent<Button>().onClick.AddListener(() => { OnClickItemBtn(SD); });
                }
                m_SkinItemDatas.Add(SD);
            }
        }
        /// <summary>
        /// Highlights the clicked item. If it is unlocked, it equips it, saves it and updates the
        /// preview. If it is locked, it shows a rewarded video; VideoGet then reads the item back
        /// from _clickedItem.
        /// </summary>
        public void OnClickItemBtn(SkinItemData data)
        {
            // Stored before anything else so that VideoGet can read it when the ad callback comes
            // back.
            _clickedItem = data;
            // The current procedure must be ProcedureMain, otherwise this cast throws
            // InvalidCastException.
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            // Highlights only the clicked entry, matched by GameObject reference, and turns on
            // "NoChoose" for every other entry in the tab.
            for (int i = 0; i < m_SkinItemDatas.Count; i++)
            {
                if (m_SkinItemDatas[i].EnityGb == data.EnityGb)
                {
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/NoChoose").gameObject.SetActive(false);
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/Choose").gameObject.SetActive(true);
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/choose").gameObject.SetActive(true);
                }
                else
                {
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/NoChoose").gameObject.SetActive(true);
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/Choose").gameObject.SetActive(false);
                    m_SkinItemDatas[i].EnityGb.transform.Find("group/choose").gameObject.SetActive(false);
                }

            }


            if (data.isUnlock)
            {
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);  // 拿取按钮音效
                    PlayUISound(soundInfo.AudioName);
                }
                // Building: stores the name, rebuilds both city models from the matching prefab,
                // paints both with the full CityColor, refreshes the right-side colors and tells
                // the game.
                if (data.ItemClass == 1)
                {
                    NowCity = data.Name;
                    GameEntry.Setting.SetString("Player.Buliding", NowCity);
                    for (int i = 0; i < m_PrefabData.Count; i++)
                    {
                        if (NowCity == m_PrefabData[i].name)
                        {
                            if (PLayerCity != null)
                            {
                                Destroy(PLayerCity);
                            }
                            if (ArmyCity != null)
                            {
                                Destroy(ArmyCity);
                            }
                            PLayerCity = Instantiate(m_PrefabData[i].obj);
                            PLayerCity.transform.parent = PlayerBuild.transform.parent;
                            PLayerCity.transform.position = PlayerBuild.transform.position;
                            ArmyCity = Instantiate(m_PrefabData[i].obj);
                            ArmyCity.transform.parent = ArmyBuilding.transform.parent;
                            ArmyCity.transform.position = ArmyBuilding.transform.position;
                            TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);
                            PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                            ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                            SetColor();
                            break;
                        }
                    }
                    game.SetPlayerCity();
                }
                else if (data.ItemClass == 2)
                {
                    NowArmy = data.Name;
                    // The old name has to be captured before ButtleObj changes, because each
                    // soldier's mesh child is named after the prefab it came from.
                    string _oldName = ButtleObj.name;

                    GameEntry.Setting.SetString("Player.Army", NowArmy);
                    game.SetSoldierLook();

                    for (int i = 0; i < m_PrefabData.Count; i++)
                    {
                        if (NowArmy == m_PrefabData[i].name)
                        {
                            ButtleObj = m_PrefabData[i].obj;
                            break;
                        }
                    }
                    // For each soldier the color of the old mesh child is kept, the child is
                    // destroyed, and the new prefab's same-named child is cloned in. It is renamed
                    // because Instantiate adds "(Clone)", and later Find(ButtleObj.name) calls
                    // rely on the exact name.
                    for (int i = 0; i < AllButtles.Count; i++)
                    {
                        Color _color = AllButtles[i].transform.Find(_oldName).gameObject.GetComponent<MeshRenderer>().material.color;
                        Destroy(AllButtles[i].transform.Find(_oldName).gameObject);
                        GameObject soldierMesh = Instantiate(ButtleObj.transform.Find(ButtleObj.name).gameObject, AllButtles[i].transform);
                        soldierMesh.name = ButtleObj.name;
                        soldierMesh.GetComponent<MeshRenderer>().material.color = _color;
                    }
                }
                else if (data.ItemClass == 3)
                {
                    // Color: stores the id, reloads both left colors from the new row and derives
                    // the right ones before repainting the maps.
                    NowColor = data.Name;
                    GameEntry.Setting.SetString("Player.ArmyColor", NowColor);

                    TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
                    game.SetPlayerColor();

                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.PlaneColor, out colLeftPlane);

                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);

                    SetColor();

                    for (int i = 0; i < PlayerMap.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (PlayerMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                        {
                            // With isBattle set both maps get the right-side colors; otherwise the
                            // side soldiers launch from (the player side when isLeft) gets the
                            // full colors and the other side the reduced ones.
                            if (isBattle)
                            {
                                PlayerMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                                PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                                break;
                            }
                            else
                            {
                                if (isLeft)
                                {
                                    PlayerMap.GetComponent<MeshRenderer>().materials[i].color = colLeftPlane;
                                    PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                                    break;
                                }
                                else
                                {
                                    PlayerMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                                    PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                                    break;
                                }
                            }
                        }
                    }
                    for (int i = 0; i < ArmyMap.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (ArmyMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                        {
                            if (isBattle)
                            {
                                ArmyMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                                ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                                break;
                            }
                            else
                            {
                                if (isLeft)
                                {
                                    ArmyMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                                    ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                                    break;
                                }
                                else
                                {
                                    ArmyMap.GetComponent<MeshRenderer>().materials[i].color = colLeftPlane;
                                    ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                                    break;
                                }
                            }
                        }
                    }

                    // Every soldier, flying or waiting, is recolored with the row's SoldierColor
                    // through the child named after the current prefab.
                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.SoldierColor, out Color soldierColor);
                    for (int i = 0; i < AllButtles.Count; i++)
                    {
                        AllButtles[i].transform.Find(ButtleObj.name).GetComponent<MeshRenderer>().material.color = soldierColor;
                    }
                }

            }
            else
            {
                // Locked item: plays sound row 2 and shows a rewarded ad; the callback forwards
                // the result string to VideoGet, which reads the item from _clickedItem.
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);  // 拿取按钮音效
                    PlayUISound(soundInfo.AudioName);
                }
                MelneTec.AdManager.Instance.ShowRewardedAd("10002", MelneTec.ADType.Get_Skin, (result) => { VideoGet(result); });
            }
        }

        /// <summary>
        /// Handles the rewarded-video result for the item stored in _clickedItem. On completion it unlocks
        /// the item, equips it, updates the preview and saves both the choice and the unlock list.
        /// A report event is sent whatever the result.
        /// </summary>
        public void VideoGet(string result)
        {
            SkinItemData data = _clickedItem;
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();

            // The result must be a numeric string, since int.Parse throws on anything else; only
            // the IsComplete value unlocks the item.
            int state = int.Parse(result);
            if (state == (int)MelneTec.PlayAdReslut.IsComplete)
            {
                data.isUnlock = true;
                // Copies the unlock onto the tab entry that shares the same GameObject.
                for (int i = 0; i < m_SkinItemDatas.Count; i++)
                {
                    if (m_SkinItemDatas[i].EnityGb == data.EnityGb)
                    {
                        m_SkinItemDatas[i].isUnlock = data.isUnlock;
                        break;
                    }
                }
                if (data.ItemClass == 1)
                {

                    // Marking the PBS row is what makes the unlock persist, since the list is
                    // serialized into settings further down.
                    for (int i = 0; i < PBS.Count; i++)
                    {
                        if (PBS[i].Name == data.Name)
                        {
                            PBS[i].IsUnlock = true;
                            break;
                        }
                    }
                    NowCity = data.Name;

                    // Reports the unlock with the Id of the first shop row whose Prefab equals the
                    // item name, passing the same category number as ItemClass; with no match
                    // nothing is reported.
                    TBShop[] ShoppingMsg = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
                    for (int i = 0; i < ShoppingMsg.Length; i++)
                    {
                        if (NowCity == ShoppingMsg[i].Prefab)
                        {
                            int _id = ShoppingMsg[i].Id;
                            MelneTec.AdManager.Instance.SendGetSkinEvent(1, _id);
                            break;
                        }
                    }

                    // Same city rebuild as a normal building click: both cities are replaced and
                    // painted with the full CityColor.
                    for (int i = 0; i < m_PrefabData.Count; i++)
                    {
                        if (NowCity == m_PrefabData[i].name)
                        {
                            if (PLayerCity != null)
                            {
                                Destroy(PLayerCity);
                            }
                            if (ArmyCity != null)
                            {
                                Destroy(ArmyCity);
                            }
                            PLayerCity = Instantiate(m_PrefabData[i].obj);
                            PLayerCity.transform.parent = PlayerBuild.transform.parent;
                            PLayerCity.transform.position = PlayerBuild.transform.position;
                            ArmyCity = Instantiate(m_PrefabData[i].obj);
                            ArmyCity.transform.parent = ArmyBuilding.transform.parent;
                            ArmyCity.transform.position = ArmyBuilding.transform.position;
                            TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);
                            PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                            ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                            SetColor();
                            break;
                        }
                    }

                    GameEntry.Setting.SetString("Player.Buliding", NowCity);
                    game.SetPlayerCity();

                    // The whole PBS list is written back as JSON, so every entry's IsUnlock is
                    // saved, not only this one.
                    string bs = JsonConvert.SerializeObject(PBS);
                    GameEntry.Setting.SetString("Player.Bulidings", bs);
                    // Calling Choose again refreshes the tab highlight and the "tisi" markers so
                    // they reflect the newly unlocked item.
                    Choose(2);
                }
                else if (data.ItemClass == 2)
                {

                    for (int i = 0; i < PAS.Count; i++)
                    {
                        if (PAS[i].Name == data.Name)
                        {
                            PAS[i].IsUnlock = true;
                            break;
                        }
                    }

                    NowArmy = data.Name;
                    TBShop[] ShoppingMsg = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
                    for (int i = 0; i < ShoppingMsg.Length; i++)
                    {
                        if (NowArmy == ShoppingMsg[i].Prefab)
                        {
                            int _id = ShoppingMsg[i].Id;
                            MelneTec.AdManager.Instance.SendGetSkinEvent(2, _id);
                            break;
                        }
                    }

                    // Same mesh swap as a normal army click: each soldier keeps its color and gets
                    // the new prefab's mesh child.
                    string _oldName = ButtleObj.name;
                    for (int i = 0; i < m_PrefabData.Count; i++)
                    {
                        if (NowArmy == m_PrefabData[i].name)
                        {
                            ButtleObj = m_PrefabData[i].obj;
                            break;
                        }
                    }

                    for (int i = 0; i < AllButtles.Count; i++)
                    {
                        Color _color = AllButtles[i].transform.Find(_oldName).gameObject.GetComponent<MeshRenderer>().material.color;
                        Destroy(AllButtles[i].transform.Find(_oldName).gameObject);
                        GameObject soldierMesh = Instantiate(ButtleObj.transform.Find(ButtleObj.name).gameObject, AllButtles[i].transform);
                        soldierMesh.name = ButtleObj.name;
                        soldierMesh.GetComponent<MeshRenderer>().material.color = _color;
                    }


                    GameEntry.Setting.SetString("Player.Army", NowArmy);
                    game.SetSoldierLook();
                    string Armys = JsonConvert.SerializeObject(PAS);
                    GameEntry.Setting.SetString("Player.Armys", Armys);
                    Choose(1);

                }
                else if (data.ItemClass == 3)
                {

                    // A color unlock plays sound row 9 instead of the usual click sound.
                    if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                    {
                        TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(9);
                        //将特效的音效播放
                        PlayUISound(soundInfo.AudioName);
                    }
                    for (int i = 0; i < PACS.Count; i++)
                    {
                        if (PACS[i].Name == data.Name)
                        {
                            PACS[i].IsUnlock = true;
                            break;
                        }
                    }
                    NowColor = data.Name;
                    TBShop[] ShoppingMsg = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
                    for (int i = 0; i < ShoppingMsg.Length; i++)
                    {
                        if (NowColor == ShoppingMsg[i].Prefab)
                        {
                            int _id = ShoppingMsg[i].Id;
                            MelneTec.AdManager.Instance.SendGetSkinEvent(3, _id);
                            break;
                        }
                    }

                    TBPropColor ItemColorConfig = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(NowColor));
                    // Unlike a normal color click, this path also sets colRightPlane and
                    // colRightCity to the full config colors below, so both sides show full
                    // saturation until SetColor runs again.
                    for (int i = 0; i < PlayerMap.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (PlayerMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                        {
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.PlaneColor, out colLeftPlane);
                            PlayerMap.GetComponent<MeshRenderer>().materials[i].color = colLeftPlane;
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colLeftCity);
                            PLayerCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colLeftCity;
                            SetColor();
                            break;
                        }
                    }
                    for (int i = 0; i < ArmyMap.GetComponent<MeshRenderer>().materials.Length; i++)
                    {
                        if (ArmyMap.GetComponent<MeshRenderer>().materials[i].name == "Unoccupied (Instance)")
                        {
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.PlaneColor, out colRightPlane);
                            ArmyMap.GetComponent<MeshRenderer>().materials[i].color = colRightPlane;
                            ColorUtility.TryParseHtmlString("#" + ItemColorConfig.CityColor, out colRightCity);
                            ArmyCity.transform.Find("City").GetComponent<MeshRenderer>().material.color = colRightCity;
                            break;
                        }
                    }

                    ColorUtility.TryParseHtmlString("#" + ItemColorConfig.SoldierColor, out Color soldierColor);
                    for (int i = 0; i < AllButtles.Count; i++)
                    {
                        AllButtles[i].transform.Find(ButtleObj.name).GetComponent<MeshRenderer>().material.color = soldierColor;
                    }

                    GameEntry.Setting.SetString("Player.ArmyColor", NowColor);
                    game.SetPlayerColor();

                    string ArmyColors = JsonConvert.SerializeObject(PACS);
                    GameEntry.Setting.SetString("Player.ArmyColors", ArmyColors);
                    Choose(3);
                }
                // Hides the locked overlay on the clicked entry, whichever of the three categories
                // it belongs to.
                data.EnityGb.transform.Find("group/unlock").gameObject.SetActive(false);


            }

            // The report is sent for every result: isFetchOk is 1 for any state above 0 and
            // isPlayOk is 1 only when the ad completed.
            RewardAdParam adParam = new RewardAdParam();
            adParam.adPoint = (int)MelneTec.AdPoint.Feed_Show;
            adParam.sceneId = (int)MelneTec.SceneInfo.ItemShop;
            adParam.videoId = (int)MelneTec.VideoPos.PlayAskPanel;
            adParam.isFetchOk = state > 0 ? 1 : 0; //是不是获取到数据，0代表获取失败 
            adParam.isPlayOk = state == (int)MelneTec.PlayAdReslut.IsComplete ? 1 : 0;//i是不是播放成功
            MelneTec.AdManager.Instance.SendShowRewardAdEvent(adParam);
        }

        /// <summary>
        /// Resets the round state before a new preview: soldiers launch from the left, isBattle is
        /// cleared, and all maxArmy soldiers count as left side.
        /// </summary>
        private void ReStartBattle()
        {
            time = 0;
            time1 = 0;
            Move1 = false;
            Move2 = false;
            Move3 = false;
            Move4 = false;
            isLeft = true;
            isBattle = false;
            leftArmyNum = maxArmy;
            rightArmyNum = 0;
            groutId = -1;
        }
        /// <summary>
        /// m_SkinItemDatas is null until the first OnOpen, so a call before that does nothing;
        /// afterwards every entry's GameObject is destroyed and the list is emptied.
        /// </summary>
        public void RemoveItem()
        {
            if (m_SkinItemDatas == null)
            {
                return;
            }
            else
            {
                for (int i = 0; i < m_SkinItemDatas.Count; i++)
                {
                    Destroy(m_SkinItemDatas[i].EnityGb.gameObject);
                }
                m_SkinItemDatas.Clear();
            }
        }

        /// <summary>
        /// Marks tab i as selected (1 army, 2 building, anything else color) by swapping its
        /// "MoRen" and "Select" children and hiding its "tisi" marker; each other tab shows "tisi"
        /// only while its list still has a locked item.
        /// </summary>
        public void Choose(int i)
        {
            bool BulidReward = false;
            bool ArmyReward = false;
            bool ColorReward = false;
            // Each flag becomes true at the first locked entry; an empty list leaves it false.
            // With one building locked and every color unlocked, Choose(1) shows the building
            // marker and hides the color marker.
            for (int j = 0; j < PBS.Count; j++)
            {
                if (!PBS[j].IsUnlock)
                {
                    BulidReward = true;
                    break;
                }
            }
            for (int j = 0; j < PAS.Count; j++)
            {
                if (!PAS[j].IsUnlock)
                {
                    ArmyReward = true;
                    break;
                }
            }
            for (int j = 0; j < PACS.Count; j++)
            {
                if (!PACS[j].IsUnlock)
                {
                    ColorReward = true;
                    break;
                }
            }
            if (i == 1)
            {
                ArmyBtn.transform.Find("MoRen").gameObject.SetActive(false);
                ArmyBtn.transform.Find("Select").gameObject.SetActive(true);
                CityBtn.transform.Find("MoRen").gameObject.SetActive(true);
                CityBtn.transform.Find("Select").gameObject.SetActive(false);
                ColorBtn.transform.Find("MoRen").gameObject.SetActive(true);
                ColorBtn.transform.Find("Select").gameObject.SetActive(false);
                ArmyBtn.transform.Find("tisi").gameObject.SetActive(false);

                if (BulidReward)
                {
                    CityBtn.transform.Find("tisi").gameObject.SetActive(true);
                }
                else
                {
                    CityBtn.transform.Find("tisi").gameObject.SetActive(false);
                }

                if (ColorReward)
                {
                    ColorBtn.transform.Find("tisi").gameObject.SetActive(true);

                }
                else
                {
                    ColorBtn.transform.Find("tisi").gameObject.SetActive(false);
                }
            }
            else if (i == 2)
            {
                ArmyBtn.transform.Find("MoRen").gameObject.SetActive(true);
                ArmyBtn.transform.Find("Select").gameObject.SetActive(false);
                CityBtn.transform.Find("MoRen").gameObject.SetActive(false);
                CityBtn.transform.Find("Select").gameObject.SetActive(true);
                ColorBtn.transform.Find("MoRen").gameObject.SetActive(true);
                ColorBtn.transform.Find("Select").gameObject.SetActive(false);
                CityBtn.transform.Find("tisi").gameObject.SetActive(false);

                if (ArmyReward)
                {
                    ArmyBtn.transform.Find("tisi").gameObject.SetActive(true);
                }
                else
                {
                    ArmyBtn.transform.Find("tisi").gameObject.SetActive(false);
                }

                if (ColorReward)
                {
                    ColorBtn.transform.Find("tisi").gameObject.SetActive(true);

                }
                else
                {
                    ColorBtn.transform.Find("tisi").gameObject.SetActive(false);
                }
            }
            else
            {
                ArmyBtn.transform.Find("MoRen").gameObject.SetActive(true);
                ArmyBtn.transform.Find("Select").gameObject.SetActive(false);
                CityBtn.transform.Find("MoRen").gameObject.SetActive(true);
                CityBtn.transform.Find("Select").gameObject.SetActive(false);
                ColorBtn.transform.Find("MoRen").gameObject.SetActive(false);
                ColorBtn.transform.Find("Select").gameObject.SetActive(true);
                ColorBtn.transform.Find("tisi").gameObject.SetActive(false);
                if (ArmyReward)
                {
                    ArmyBtn.transform.Find("tisi").gameObject.SetActive(true);
                }
                else
                {
                    ArmyBtn.transform.Find("tisi").gameObject.SetActive(false);
                }

                if (BulidReward)
                {
                    CityBtn.transform.Find("tisi").gameObject.SetActive(true);

                }
                else
                {
                    CityBtn.transform.Find("tisi").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Leaves the shop in order: clears the army button listener, plays the click sound, stops
        /// the coroutines before the scene they animate is unloaded, closes the form and opens
        /// GameUIPanel in the default group.
        /// </summary>
        public void Leave()
        {
            btnArmy.onClick.RemoveAllListeners();
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio soundInfo = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);  // 拿取按钮音效
                PlayUISound(soundInfo.AudioName);
            }
            StopAllCoroutines();
            Close(true, false);
            GameEntry.Scene.UnloadScene(AssetUtility.GetSceneAsset("Shop_Map"), this);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GameUIPanel"), Constant.UIGroupNames.DefaultGroup, true);
        }

        /// <summary>
        /// Moves a finished soldier from buttlesUsed back to buttlesCache; ShowEndHeight starts
        /// when the cache count reaches exactly 10 as soldiers return.
        /// </summary>
        public void EnterOne(ShopArmyData item)
        {
            buttlesUsed.Remove(item);
            buttlesCache.Add(item);
            if (buttlesCache.Count == 10)
            {
                StartCoroutine("ShowEndHeight");
            }
        }

        /// <summary>
        /// Raises the receiving side in two steps, to 10/maxArmy of maxHeight and then to full
        /// height, with saturation ramping up; with maxArmy 18 and maxHeight 5 the heights are
        /// about 2.78 and then 5.
        /// </summary>
        private IEnumerator ShowEndHeight()
        {
            float newRate = 10f / maxArmy;
            CalcHeightAddArmy(false, newRate, 0f);
            yield return new WaitForSeconds(1.1f);

            CalcHeightAddArmy(false, 1f, newRate);
            yield return delayTm;

            
            // The next round starts only if no soldier is still in flight at this point; isLeft
            // flips and the temp references swap, so StartBattle launches from the building the
            // soldiers just reached.
            if (buttlesUsed.Count == 0)
            {
                isLeft = !isLeft;
                if (isLeft)
                {
                    tempPlayerBuild = PlayerBuild;
                    tempArmyBuilding = ArmyBuilding;
                }
                else
                {
                    tempPlayerBuild = ArmyBuilding;
                    tempArmyBuilding = PlayerBuild;
                }
                StartCoroutine("StartBattle");
            }
        }
    }
}
