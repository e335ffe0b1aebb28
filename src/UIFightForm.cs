/*
 * Drives a UI form over a map of cities. Each frame it projects every city's world position to
 * screen and canvas space so per-city labels and status icons follow the cities, and it draws a
 * stacked bar of each camp's share of all troops. A pointer drag that starts on CampId 0 cities
 * and ends on another city fires one StartFightEventArgs per source city. Unity's EventSystem
 * calls OnBeginDrag, OnDrag and OnEndDrag, while OnUpdate advances the hover timers those handlers
 * read; the handlers share the screen-position dictionaries, the _from list and the m_Arrow list.
 * OnInit builds the collections once, OnOpen fills them for each opening, and OnClose empties them
 * and unsubscribes from BattleOverEventArgs.
 */
namespace PrivoNix
{
    using DG.Tweening;
    using GameFramework.Event;
    using GameFramework.ObjectPool;
    using MoreMountains.NiceVibrations;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UIFightForm : UGuiForm, IInitializePotentialDragHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameObject _cityPrefab;
        public Button _fightBtn;
        public GameObject _arraw;
        private List<CityInfoItem> _cityItems;
        private IObjectPool<CityInfoObject> _objPool;
        private RectTransform _rt;
        private Camera _currentCamera;
        /// <summary>
        /// Screen position of every city, lifted 20 pixels on y. OnOpen fills it and OnUpdate
        /// rebuilds it every frame, so it follows camera movement.
        /// </summary>
        private Dictionary<City, Vector2> _allCityScreenPos;
        private List<Arrow> m_Arrow;
        /// <summary>
        /// Its entries are merged into _allCityScreenPosUI at the end of a drag and then cleared.
        /// </summary>
        private Dictionary<City, Vector2> _TempScreenPos;
        public GameObject ContentFr;
        public GameObject PlayerItem;
        public GameObject PlayerJianGeTiao;
        public GameObject JiaHao;
        public GameObject Stop;
        public GameObject Content;
        private int Count;
        private float AllCount;
        private List<CampData> m_CampData;
        private List<CampData> m_CampDataFake;
        private List<StopData> m_StopData;
        private List<StopObj> m_StopObj;
        private List<ArmyObjUi> m_ArmyObjUi;
        private float ContentWidth;
        /// <summary>
        /// Copy of _allCityScreenPos used for pointer hit tests. It is rebuilt only in OnBeginDrag,
        /// so hit tests during a drag use the positions from the moment the drag began.
        /// </summary>
        private Dictionary<City, Vector2> _allCityScreenPosUI;
        private bool IsStartHandMove;
        private bool IsOverHandMove;
        private bool isFirst;
        private bool isChoose;
        /// <summary>
        /// PlayerPos and NearPos are the start and end points of the hand hint, in the form's local
        /// canvas coordinates once ReflashUi has converted them; Distance is the running minimum
        /// used to find NearPos.
        /// </summary>
        private Vector2 PlayerPos;
        private Vector2 NearPos;
        private float Distance;
        public GameObject Hand;
        private Game game;
        /// <summary>
        /// Pointer-to-city distance in screen pixels below which a city counts as touched;
        /// HitRadius - 20 is used as the stricter inner radius.
        /// </summary>
        private float HitRadius;
        private Camera m_Camera;
        private float time;
        public GameObject LeavePa;
        public GameObject Chooese;
        public List<GameObject> Choose;
        /// <summary>
        /// Troop count at or above which a player city shows the Stop icon instead of the JiaHao
        /// icon; read from TBLevel CityArmyMax on each OnOpen.
        /// </summary>
        public int upperLimit;
        private bool _isDraging;
        /// <summary>
        /// Source cities of the current drag, in the order they were added; every entry is a city
        /// that was CampId 0 when added.
        /// </summary>
        private List<City> _from;
        /// <summary>
        /// Set only in OnEndDrag, from _chooseCity, as the destination passed to
        /// StartFightEventArgs.
        /// </summary>
        private City _to;
        private bool IsAddReady;
        /// <summary>
        /// IsStartAdd starts the 0.2 s add timer in OnUpdate and IsAddReady is its result; isDel
        /// starts the 0.3 s timer whose result is IsStartRem; IsAddAllowed blocks re-adding a city
        /// just removed.
        /// </summary>
        private bool IsStartRem;
        private bool IsStartAdd;
        private bool IsAddAllowed;
        private bool isDel;
        /// <summary>
        /// Cleared whenever the pointer is inside the inner radius of some city; while it stays
        /// true at the end of OnDrag, all non-player highlights are hidden.
        /// </summary>
        private bool IsNext;
        private bool IsOK;
        private float Addtime;
        private float delTime;
        /// <summary>
        /// Screen positions of the last hovered player city, the last city queued for removal and
        /// the current target. Vector2.zero means none, and each is reset once the pointer moves
        /// more than HitRadius away from it.
        /// </summary>
        private Vector2 hoverPos;
        private Vector2 removePos;
        private Vector2 targetPos;
        /// <summary>
        /// The arrow most recently added mid-drag, kept so it can be marked deletable once the
        /// pointer leaves that city.
        /// </summary>
        private Arrow m_AddedArrow;
        /// <summary>
        /// Current drag target and its screen position; choosecity stays null until the pointer
        /// enters a city's radius.
        /// </summary>
        private ChooseCity _chooseCity;

        /// <summary>
        /// Defaults that the drag logic expects before any drag: adds and removals allowed, and
        /// m_AddedArrow as a fresh Arrow that matches no entry of m_Arrow by reference.
        /// </summary>
        public UIFightForm()
        {
            this.IsAddAllowed = true;
            this.IsNext = true;
            this.IsOK = true;
            this.hoverPos = Vector2.zero;
            this.removePos = Vector2.zero;
            this.targetPos = Vector2.zero;
            this.m_AddedArrow = new Arrow();
        }

        /// <summary>
        /// Shows, for each player city, either the Stop icon or the JiaHao icon according to its
        /// StopData entry, and hides both for cities whose entry now belongs to another camp.
        /// </summary>
        public void AddShow()
        {
            for (int i = 0; i < this.m_StopData.Count; i++)
            {
                for (int j = 0; j < this.m_StopObj.Count; j++)
                {
                    // A tracked city that has left camp 0 is matched by CityId and both icons are
                    // hidden; the break stops scanning icon entries once the match is found.
                    if (this.m_StopData[i].Citys.GetCityData().CampId != 0)
                    {
                        if (this.m_StopData[i].Citys.GetCityData().CityId != this.m_StopObj[j].Citys.GetCityData().CityId)
                        {
                            continue;
                        }
                        this.m_StopObj[j].StopObjs.SetActive(false);
                        this.m_StopObj[j].AddObj.SetActive(false);
                        break;
                    }
                    // Player-owned entries are matched by City reference instead. IsStop true
                    // (troops at or over upperLimit) shows only the Stop icon; otherwise only the
                    // JiaHao icon.
                    if (this.m_StopData[i].Citys == this.m_StopObj[j].Citys)
                    {
                        if (this.m_StopData[i].IsStop)
                        {
                            this.m_StopObj[j].StopObjs.SetActive(true);
                            this.m_StopObj[j].AddObj.SetActive(false);
                        }
                        else
                        {
                            this.m_StopObj[j].StopObjs.SetActive(false);
                            this.m_StopObj[j].AddObj.SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the LeavePa panel, closes this form, returns to the main UI with the camera reset,
        /// and plays the sound in TBAudio row 1 when sound effects are enabled.
        /// </summary>
        public void CloseInterface()
        {
            this.LeavePa.SetActive(false);
            base.Close(true, false);
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            game.OpenMainUI(false, true);
            game.ResetCamera();
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                base.PlayUISound(dataRow.AudioName);
            }
        }

        /// <summary>
        /// Shows the LeavePa panel; it stays above the other children because OnOpen moves it to
        /// the last sibling.
        /// </summary>
        public void Leave()
        {
            this.LeavePa.SetActive(true);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                base.PlayUISound(dataRow.AudioName);
            }
        }

        /// <summary>
        /// Hides the LeavePa panel again without closing the form, with the same row 1 sound as
        /// Leave.
        /// </summary>
        public void CloseLeave()
        {
            this.LeavePa.SetActive(false);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                base.PlayUISound(dataRow.AudioName);
            }
        }

        /// <summary>
        /// Takes a free label object from the pool, or instantiates _cityPrefab and registers it as
        /// already spawned when Spawn returns null. The label is recorded in m_ArmyObjUi so
        /// OnUpdate can keep it under its city, then wrapped in a CityInfoItem bound to the city's
        /// data.
        /// </summary>
        private CityInfoItem CreateCityInfoItem(City city)
        {
            CityInfoObject pooled = this._objPool.Spawn();
            // Converts the city's stored screen position into this form's local space, using the
            // UI camera found in OnOpen, so the label can be placed by anchored position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, this._allCityScreenPos[city], this.m_Camera, out Vector2 localPos);
            GameObject cityLabel;
            if (pooled == null)
            {
                cityLabel = UnityEngine.Object.Instantiate<GameObject>(this._cityPrefab);
                this._objPool.Register(CityInfoObject.Create(cityLabel), true);
            }
            else
            {
                cityLabel = pooled.Target as GameObject;
            }
            ArmyObjUi item = new ArmyObjUi
            {
                Entity = cityLabel,
                city = city
            };
            this.m_ArmyObjUi.Add(item);
            cityLabel.SetActive(true);
            // Parenting to the form and resetting rotation and scale keep a reused pooled label
            // from carrying a previous transform.
            cityLabel.transform.SetParent(base.transform);
            cityLabel.transform.localRotation = Quaternion.identity;
            cityLabel.transform.localScale = Vector3.one;
            // The first placement is 35 units below the city point; OnUpdate moves it to 65 units
            // below on every later frame.
            cityLabel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(localPos.x, localPos.y - 35f, 0f);
            return new CityInfoItem(cityLabel, city.GetCityData());
        }

        /// <summary>
        /// Destroys or clears everything OnOpen and ReflashUi created, so the next OnOpen starts
        /// from empty collections.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            for (int i = 0; i < this._cityItems.Count; i++)
            {
                this._cityItems[i].Destroy();
            }
            this._cityItems.Clear();
            this._allCityScreenPos.Clear();
            this._allCityScreenPosUI.Clear();
            // Each camp's bar segment and its interval object are instantiated in ReflashUi and
            // destroyed here; m_CampDataFake holds the same objects, so only m_CampData is walked.
            for (int j = 0; j < this.m_CampData.Count; j++)
            {
                UnityEngine.Object.Destroy(this.m_CampData[j].UiEntry);
                UnityEngine.Object.Destroy(this.m_CampData[j].UiEntryInterval);
            }
            this.m_CampData.Clear();
            for (int k = 0; k < this.m_StopObj.Count; k++)
            {
                UnityEngine.Object.Destroy(this.m_StopObj[k].AddObj.gameObject);
                UnityEngine.Object.Destroy(this.m_StopObj[k].StopObjs.gameObject);
            }
            this.m_StopObj.Clear();
            this.m_StopData.Clear();
            this.m_ArmyObjUi.Clear();
            this.m_CampDataFake.Clear();
            // Arrows still on screen when the form closes mid-drag are destroyed and the drag flag
            // cleared, so a later drag cannot use stale sources.
            if ((this.m_Arrow != null) && (this.m_Arrow.Count > 0))
            {
                this._isDraging = false;
                while (this.m_Arrow.Count > 0)
                {
                    if (this.m_Arrow[0] != null)
                    {
                        UnityEngine.Object.Destroy(this.m_Arrow[0].arrow);
                    }
                    this.m_Arrow.RemoveAt(0);
                }
                this.m_Arrow.Clear();
            }
            // Destroys the label pool created once in OnInit.
            GameEntry.ObjectPool.DestroyObjectPool<CityInfoObject>(this._objPool);
            // Mirrors the Subscribe in OnOpen; the delegate is built from the same method on the
            // same instance.
            GameEntry.Event.Unsubscribe(BattleOverEventArgs.EventId, new EventHandler<GameEventArgs>(this.OnBattleOver));
        }

        /// <summary>
        /// Runs once for the form instance: creates the shared collections and the label pool, and
        /// reads the hit radius as a float from TBConst row 5.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            this._cityItems = new List<CityInfoItem>();
            this._objPool = GameEntry.ObjectPool.CreateSingleSpawnObjectPool<CityInfoObject>("cityName");
            this._rt = base.gameObject.GetComponent<RectTransform>();
            this._allCityScreenPos = new Dictionary<City, Vector2>();
            this.m_Arrow = new List<Arrow>();
            this._TempScreenPos = new Dictionary<City, Vector2>();
            this._allCityScreenPosUI = new Dictionary<City, Vector2>();
            this.m_StopData = new List<StopData>();
            this.m_StopObj = new List<StopObj>();
            this.m_ArmyObjUi = new List<ArmyObjUi>();
            TBConst dataRow = GameEntry.DataTable.GetDataTable<TBConst>().GetDataRow(5);
            this.HitRadius = float.Parse(dataRow.ConfigValue);
        }

        /// <summary>
        /// Prepares the form each time it opens: finds both cameras, adds a label and a pair of
        /// status icons per city, builds the troop bar, tints city meshes by camp and subscribes to
        /// the end-of-battle event.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            base.DoFadeAction(0f);
            // The form's great-grandparent carries the Camera used to convert screen points to
            // canvas space; _currentCamera, found by the level's Camera name, projects the 3D city
            // positions.
            this.m_Camera = base.transform.parent.parent.parent.GetComponent<Camera>();
            base.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            this.LeavePa.SetActive(false);
            this.LeavePa.transform.SetAsLastSibling();
            this.targetPos = Vector2.zero;
            int stage = GameEntry.Setting.GetInt("Player.Stage");
            TBLevel dataRow = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(stage);
            this.upperLimit = dataRow.CityArmyMax;
            this._chooseCity = new ChooseCity();
            this.IsOK = true;
            this.isFirst = true;
            this.isChoose = true;
            // Starting the timer at 0.2 lets the first Occupy call exceed the threshold at once,
            // so troop counts are filled before the bar is first laid out.
            this.time = 0.2f;
            this.Choose = new List<GameObject>();
            ProcedureMain currentProcedure = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            this.game = currentProcedure.GetGame();
            TBLevel data = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(this.game.CurrentStageId);
            this._currentCamera = GameObject.Find(data.Camera).GetComponent<Camera>();
            // Null entries in game.cities get no screen position, label or icon. Both position
            // maps start out with the same values.
            foreach (KeyValuePair<int, City> pair in this.game.cities)
            {
                City city = pair.Value;
                if (city != null)
                {
                    Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(this._currentCamera, city.transform.position);
                    // Cities are hit-tested 20 pixels above their projected pivot; OnUpdate
                    // applies the same offset each frame.
                    screenPos = new Vector2(screenPos.x, screenPos.y + 20f);
                    this._allCityScreenPos.Add(city, screenPos);
                    this._allCityScreenPosUI.Add(city, screenPos);
                    CityInfoItem item = this.CreateCityInfoItem(city);
                    this._cityItems.Add(item);
                }
            }
            // Must run after the positions above are filled, because the hand hint is computed
            // from _allCityScreenPos.
            this.ReflashUi();
            // One JiaHao and one Stop icon per city, both hidden and stacked 50 units up and right
            // of the city; UpdataUI and AddShow later choose which one is visible.
            foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPos)
            {
                StopObj item = new StopObj();
                item.Citys = pair2.Key;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), pair2.Value, this.m_Camera, out Vector2 localPos);
                item.AddObj = UnityEngine.Object.Instantiate<GameObject>(this.JiaHao, base.transform);
                item.AddObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(localPos.x + 50f, localPos.y + 50f);
                item.AddObj.transform.localScale = Vector3.one;
                item.AddObj.SetActive(false);
                item.StopObjs = UnityEngine.Object.Instantiate<GameObject>(this.Stop, base.transform);
                item.StopObjs.GetComponent<RectTransform>().anchoredPosition = new Vector2(localPos.x + 50f, localPos.y + 50f);
                item.StopObjs.transform.localScale = Vector3.one;
                item.StopObjs.SetActive(false);
                this.m_StopObj.Add(item);
            }
            GameFramework.DataTable.IDataTable<TBPropColor> dataTable = GameEntry.DataTable.GetDataTable<TBPropColor>();
            // For each city, _campColorDict maps its CampId to a TBPropColor row, whose CityColor
            // hex string, prefixed with '#', tints the City mesh material. Cities whose camp has
            // no entry keep their current color.
            foreach (KeyValuePair<int, City> pair3 in this.game.cities)
            {
                foreach (KeyValuePair<int, int> pair4 in this.game._campColorDict)
                {
                    if (pair3.Value.GetCityData().CampId == pair4.Key)
                    {
                        TBPropColor color = dataTable.GetDataRow(pair4.Value);
                        ColorUtility.TryParseHtmlString("#" + color.CityColor, out Color cityColor);
                        pair3.Value.transform.Find("City").GetComponent<MeshRenderer>().material.color = cityColor;
                        break;
                    }
                }
            }
            // A BattleOverEventArgs closes this form through OnBattleOver; OnClose unsubscribes.
            GameEntry.Event.Subscribe(BattleOverEventArgs.EventId, new EventHandler<GameEventArgs>(this.OnBattleOver));
            // Icons and labels were instantiated as later children, so these two are moved last
            // again to be drawn above them.
            this.Hand.transform.SetAsLastSibling();
            this.LeavePa.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Starts a drag: removes old arrows, refreshes the hit-test snapshot from current
        /// positions, and takes the first player city within HitRadius of the press point as the
        /// first source, with an arrow anchored on it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            foreach (Arrow arrow in this.m_Arrow)
            {
                if (arrow != null)
                {
                    UnityEngine.Object.Destroy(arrow.arrow);
                }
            }
            if (this._from == null)
            {
                this._from = new List<City>();
            }
            if (this._from.Count == 0)
            {
                this._from.Clear();
            }
            this.m_Arrow.Clear();
            // The snapshot is rebuilt here and not during the drag, so OnDrag and OnEndDrag test
            // against positions frozen at drag start.
            this._allCityScreenPosUI.Clear();
            foreach (KeyValuePair<City, Vector2> pair in this._allCityScreenPos)
            {
                this._allCityScreenPosUI.Add(pair.Key, pair.Value);
            }
            foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPosUI)
            {
                if (!this._isDraging)
                {
                    // HitRadius is the hit radius in screen pixels, read from TBConst row 5 in OnInit.
                    // Only player cities can start a drag.
                    if (((pair2.Value - eventData.position).magnitude < this.HitRadius) && (pair2.Key.GetCityData().CampId == 0))
                    {
                        this._from.Add(pair2.Key);
                        this._isDraging = true;
                        GameObject arrowObj = UnityEngine.Object.Instantiate<GameObject>(this._arraw);
                        arrowObj.transform.SetParent(base.transform);
                        arrowObj.transform.localScale = Vector3.one;
                        arrowObj.SetActive(true);
                        RectTransform arrowRect = arrowObj.GetComponent<RectTransform>();
                        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, pair2.Value, this.m_Camera, out Vector2 localPos))
                        {
                            arrowRect.anchoredPosition3D = localPos;
                            arrowRect.rotation = Quaternion.identity;
                        }
                        Arrow item = new Arrow();
                        item.arrow = arrowObj;
                        // The first source is deletable from the start, so it can later be dropped
                        // from the drag (only while more than one arrow remains).
                        item.IsDelete = true;
                        item.city = pair2.Key;
                        this.m_Arrow.Add(item);
                        // City/Plane is the child used throughout as the highlight for selected
                        // and targeted cities.
                        pair2.Key.transform.Find("City/Plane").gameObject.SetActive(true);
                        MMVibrationManager.Haptic(HapticTypes.Selection, false, false, null, -1);
                        // isChoose is false when OnUpdate's mouse-down check already played the
                        // row 14 sound for this city, so the loop ends without playing it a second
                        // time.
                        if (!this.isChoose)
                        {
                            break;
                        }
                        if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                        {
                            TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(14);
                            base.PlayUISound(dataRow.AudioName);
                        }
                        this.isChoose = true;
                        return;
                    }
                }
            }
        }

        private void OnBattleOver(object sender, GameEventArgs e)
        {
            base.Close(true, false);
        }

        /// <summary>
        /// Runs each pointer move while a drag is active. It adds or removes player cities as
        /// sources after the hover delays, picks the city under the pointer as the target, and then
        /// rotates and stretches every arrow toward the pointer.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (this._isDraging && (this._from != null))
            {
                this.IsNext = true;
                foreach (KeyValuePair<City, Vector2> pair in this._allCityScreenPosUI)
                {
                    // Pointer over a player city: the add timer is started, unless the city turns
                    // out to already have an arrow.
                    if (this._isDraging && ((pair.Value - eventData.position).magnitude < this.HitRadius) && (pair.Key.GetCityData().CampId == 0))
                    {
                        this.IsStartAdd = true;
                        this.isDel = false;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, pair.Value, this.m_Camera, out Vector2 cityLocalPos);
                        for (int i = 0; i < this.m_Arrow.Count; i++)
                        {
                            // An arrow sits on a city when its anchored position equals the city's
                            // converted local position; both come from the same conversion of the
                            // same snapshot value, so exact equality matches.
                            if (cityLocalPos == this.m_Arrow[i].arrow.GetComponent<RectTransform>().anchoredPosition)
                            {
                                // A city can be removed only while more than one arrow exists, so
                                // the drag always keeps at least one source. Removal needs isDel
                                // to have run 0.3 s in OnUpdate to set IsStartRem.
                                if (this.m_Arrow.Count > 1)
                                {
                                    this.isDel = true;
                                    this.removePos = pair.Value;
                                    if (this.IsStartRem)
                                    {
                                        // Only arrows marked IsDelete can be removed. The first
                                        // arrow from OnBeginDrag is marked at creation. Arrows
                                        // added mid-drag are marked only after the pointer leaves
                                        // their radius (see the check on hoverPos).
                                        if (this.m_Arrow[i].IsDelete)
                                        {
                                            UnityEngine.Object.Destroy(this.m_Arrow[i].arrow.gameObject);
                                            this.m_Arrow.RemoveAt(i);
                                            pair.Key.transform.Find("City/Plane").gameObject.SetActive(false);
                                            this._from.Remove(pair.Key);
                                            MMVibrationManager.Haptic(HapticTypes.Selection, false, false, null, -1);
                                        }
                                        // Blocks re-adding the city just removed until the pointer
                                        // leaves its radius and the removePos check resets IsAddAllowed.
                                        this.IsAddAllowed = false;
                                    }
                                }
                                // An already-selected city must not restart the add timer, and
                                // clearing IsNext keeps highlights from being wiped this call.
                                this.IsNext = false;
                                this.IsStartAdd = false;
                                break;
                            }
                        }
                        this.hoverPos = pair.Value;
                        // IsAddReady is set by OnUpdate after the pointer has stayed 0.2 s on this
                        // city; IsAddAllowed is false right after a removal, so the city just
                        // dropped is not re-added at once.
                        if (this.IsAddReady && this.IsAddAllowed)
                        {
                            this._from.Add(pair.Key);
                            this._isDraging = true;
                            GameObject arrowObj = UnityEngine.Object.Instantiate<GameObject>(this._arraw);
                            arrowObj.transform.SetParent(base.transform);
                            arrowObj.transform.localScale = Vector3.one;
                            arrowObj.SetActive(true);
                            RectTransform arrowRect = arrowObj.GetComponent<RectTransform>();
                            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, pair.Value, this.m_Camera, out Vector2 localPos))
                            {
                                arrowRect.anchoredPosition3D = localPos;
                                arrowRect.rotation = Quaternion.identity;
                            }
                            Arrow item = new Arrow();
                            item.arrow = arrowObj;
                            // Mid-drag sources start non-deletable; they become deletable when the
                            // pointer leaves their radius, so the same hover cannot add and then
                            // remove a city.
                            item.IsDelete = false;
                            item.city = pair.Key;
                            this.m_Arrow.Add(item);
                            pair.Key.transform.Find("City/Plane").gameObject.SetActive(true);
                            this.m_AddedArrow = item;
                            this.IsAddReady = false;
                            this.IsStartAdd = false;
                            this.Addtime = 0f;
                            MMVibrationManager.Haptic(HapticTypes.Selection, false, false, null, -1);
                            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                            {
                                TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(14);
                                base.PlayUISound(dataRow.AudioName);
                            }
                        }
                        // A player city can also be the target; OnEndDrag skips a source equal to
                        // the target, so the other sources send troops to it.
                        this.targetPos = pair.Value;
                        this._chooseCity.choosecity = pair.Key;
                        this._chooseCity.pos = pair.Value;
                    }
                    else if (this._isDraging && ((pair.Value - eventData.position).magnitude < this.HitRadius) && (pair.Key.GetCityData().CampId != 0))
                    {
                        if (this._chooseCity.choosecity != null)
                        {
                            // HitRadius-20 gives hysteresis. The current target is kept while the
                            // pointer stays well inside its radius, even if another city's radius
                            // overlaps.
                            if ((this._chooseCity.pos - eventData.position).magnitude < (this.HitRadius - 20f))
                            {
                                this._chooseCity.choosecity.transform.Find("City/Plane").gameObject.SetActive(true);
                            }
                            else
                            {
                                this._chooseCity.choosecity.transform.Find("City/Plane").gameObject.SetActive(false);
                                this._chooseCity.choosecity = pair.Key;
                                this._chooseCity.pos = pair.Value;
                                this._chooseCity.choosecity.transform.Find("City/Plane").gameObject.SetActive(true);
                                this.targetPos = pair.Value;
                            }
                        }
                        else
                        {
                            this._chooseCity.choosecity = pair.Key;
                            this._chooseCity.pos = pair.Value;
                            this._chooseCity.choosecity.transform.Find("City/Plane").gameObject.SetActive(true);
                            this.targetPos = pair.Value;
                        }
                    }
                    // Being deep inside any city's radius keeps highlights; IsNext stays true only
                    // when the pointer is in no city's inner radius and no selected player city
                    // was touched.
                    if (this._isDraging)
                    {
                        if ((pair.Value - eventData.position).magnitude < (this.HitRadius - 20f))
                        {
                            this.IsNext = false;
                        }
                    }
                }
                // Leaving the hovered player city's radius ends the hover: the city added during
                // it becomes deletable and the add timer is reset.
                if (((this.hoverPos != Vector2.zero) && this._isDraging) && ((this.hoverPos - eventData.position).magnitude > this.HitRadius))
                {
                    if (this.m_AddedArrow != null)
                    {
                        for (int j = 0; j < this.m_Arrow.Count; j++)
                        {
                            if (this.m_AddedArrow == this.m_Arrow[j])
                            {
                                this.m_Arrow[j].IsDelete = true;
                                // Replacing the reference with a fresh Arrow ensures a later
                                // hover-exit cannot match this arrow again.
                                this.m_AddedArrow = new Arrow();
                                break;
                            }
                        }
                    }
                    this.IsStartAdd = false;
                    this.Addtime = 0f;
                    this.IsAddReady = false;
                    this.hoverPos = Vector2.zero;
                }
                // Leaving the removed city's radius re-allows adding and resets the removal timer,
                // so the same city can be picked again on a later pass.
                if (((this.removePos != Vector2.zero) && this._isDraging) && ((this.removePos - eventData.position).magnitude > this.HitRadius))
                {
                    this.IsAddAllowed = true;
                    this.removePos = Vector2.zero;
                    this.IsStartRem = false;
                    this.isDel = false;
                    this.delTime = 0f;
                }
                // Leaving the target's radius drops the target; a non-player target loses its
                // highlight, while player-city highlights stay because they mark sources.
                if (((this.targetPos != Vector2.zero) && this._isDraging) && ((this.targetPos - eventData.position).magnitude > this.HitRadius))
                {
                    if (this._chooseCity.choosecity.GetCityData().CampId != 0)
                    {
                        this._chooseCity.choosecity.transform.Find("City/Plane").gameObject.SetActive(false);
                    }
                    this.targetPos = Vector2.zero;
                    this._chooseCity = new ChooseCity();
                }
                if (this.IsNext)
                {
                    foreach (KeyValuePair<City, Vector2> pair3 in this._allCityScreenPosUI)
                    {
                        if (pair3.Key.GetCityData().CampId != 0)
                        {
                            pair3.Key.transform.Find("City/Plane").gameObject.SetActive(false);
                        }
                    }
                }
                // Each arrow points from its anchor toward the pointer, in canvas-local space.
                foreach (Arrow arrow in this.m_Arrow)
                {
                    RectTransform arrowRect = arrow.arrow.GetComponent<RectTransform>();
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, eventData.position, this.m_Camera, out Vector2 pointerPos))
                    {
                        Vector2 offset = pointerPos - arrowRect.anchoredPosition;
                        if (offset != Vector2.zero)
                        {
                            // Rad2Deg converts radians to degrees for the Z rotation. A zero
                            // vector is skipped because its direction is undefined.
                            float z = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
                            arrowRect.rotation = Quaternion.Euler(0f, 0f, z);
                        }
                        // Length is quantized to 30-unit steps, rounding up only when the
                        // remainder exceeds 25. Example: distance 100 gives 3 steps (remainder
                        // 10), width 90; distance 116 gives 3 plus 1 (remainder 26), width 120.
                        int steps = Mathf.FloorToInt(offset.magnitude / 30f);
                        if ((offset.magnitude % 30f) > 25f)
                        {
                            steps++;
                        }
                        arrowRect.sizeDelta = new Vector2(30 * steps, arrowRect.sizeDelta.y);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame work: refreshes labels and screen positions, moves labels and icons with their
        /// cities, updates the troop bar and icons, runs the hand hint and the hover timers, and
        /// drops arrows whose city changed camp.
        /// </summary>
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            foreach (CityInfoItem item in this._cityItems)
            {
                item.Update();
            }
            // Rebuilt from scratch each frame so positions follow the moving camera; unlike
            // OnOpen, null cities are not skipped here.
            this._allCityScreenPos.Clear();
            foreach (KeyValuePair<int, City> pair in this.game.cities)
            {
                Vector2 vector2 = RectTransformUtility.WorldToScreenPoint(this._currentCamera, pair.Value.transform.position);
                vector2 = new Vector2(vector2.x, vector2.y + 20f);
                this._allCityScreenPos.Add(pair.Value, vector2);
            }
            for (int i = 0; i < this.m_ArmyObjUi.Count; i++)
            {
                foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPos)
                {
                    if (this.m_ArmyObjUi[i].city == pair2.Key)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(this._rt, pair2.Value, this.m_Camera, out Vector2 vector3);
                        // Labels sit 65 units below the city point and icons 45 units up and right
                        // of it in canvas space.
                        this.m_ArmyObjUi[i].Entity.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(vector3.x, vector3.y - 65f, 0f);
                        break;
                    }
                }
            }
            for (int j = 0; j < this.m_StopObj.Count; j++)
            {
                foreach (KeyValuePair<City, Vector2> pair3 in this._allCityScreenPos)
                {
                    if (this.m_StopObj[j].Citys == pair3.Key)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), pair3.Value, this.m_Camera, out Vector2 vector4);
                        this.m_StopObj[j].StopObjs.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(vector4.x + 45f, vector4.y + 45f);
                        this.m_StopObj[j].AddObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector2(vector4.x + 45f, vector4.y + 45f);
                        break;
                    }
                }
            }
            this.Occupy();
            // ReflashUi requests the hint; the coroutine is started by name, so it depends on the
            // method being named HandMove.
            if (this.IsStartHandMove)
            {
                base.StartCoroutine("HandMove");
                this.IsStartHandMove = false;
            }
            // The hint stops at the first drag and is not restarted, because IsOverHandMove stays
            // true until ReflashUi clears it.
            if (this._isDraging && !this.IsOverHandMove)
            {
                base.StopCoroutine("HandMove");
                this.Hand.SetActive(false);
                this.IsOverHandMove = true;
            }
            this.UpdataUI();
            // A pointer held over a new player city for more than 0.2 s arms IsAddReady. Only then does
            // OnDrag add that city as an extra source, so brushing past a city does not select it.
            if (this.IsStartAdd)
            {
                this.Addtime += Time.deltaTime;
                this.isDel = false;
                if (this.Addtime > 0.2f)
                {
                    this.IsAddReady = true;
                    this.IsStartAdd = false;
                    this.Addtime = 0f;
                }
            }
            // After 0.3 s on an already-selected city, IsStartRem lets the next OnDrag call remove
            // that source.
            if (this.isDel)
            {
                this.delTime += Time.deltaTime;
                if (this.delTime > 0.3f)
                {
                    this.IsStartRem = true;
                    this.isDel = false;
                    this.delTime = 0f;
                }
            }
            // A press on a player city highlights it and plays the row 14 sound at once, before
            // any drag begins; isChoose = false lets OnBeginDrag skip playing that sound again.
            if (Input.GetMouseButtonDown(0))
            {
                foreach (KeyValuePair<City, Vector2> pair4 in this._allCityScreenPosUI)
                {
                    if (!this._isDraging)
                    {
                        if (((pair4.Value - new Vector2(Input.mousePosition.x, Input.mousePosition.y)).magnitude < this.HitRadius) && (pair4.Key.GetCityData().CampId == 0))
                        {
                            pair4.Key.transform.gameObject.transform.Find("City/Plane").gameObject.SetActive(true);
                            this.isChoose = false;
                            if (!GameEntry.Setting.GetBool("Player.SoundEffect"))
                            {
                                break;
                            }
                            TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(14);
                            base.PlayUISound(dataRow.AudioName);
                            break;
                        }
                    }
                }
            }
            // A release without a drag removes the highlight set on press, so a plain tap leaves
            // no city highlighted.
            if (Input.GetMouseButtonUp(0))
            {
                foreach (KeyValuePair<City, Vector2> pair5 in this._allCityScreenPosUI)
                {
                    if (!this._isDraging)
                    {
                        if (((pair5.Value - new Vector2(Input.mousePosition.x, Input.mousePosition.y)).magnitude < this.HitRadius) && (pair5.Key.GetCityData().CampId == 0))
                        {
                            pair5.Key.transform.gameObject.transform.Find("City/Plane").gameObject.SetActive(false);
                            break;
                        }
                    }
                }
            }
            // Iterates over a copy because matching arrows are removed from m_Arrow inside the
            // loop; a source city that has left camp 0 is dropped from both the arrows and _from.
            foreach (Arrow arrow in new List<Arrow>(this.m_Arrow))
            {
                foreach (KeyValuePair<City, Vector2> pair6 in this._allCityScreenPos)
                {
                    if ((arrow.city == pair6.Key) && (pair6.Key.GetCityData().CampId != 0))
                    {
                        UnityEngine.Object.Destroy(arrow.arrow.gameObject);
                        this.m_Arrow.Remove(arrow);
                        this._from.Remove(pair6.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag: clears the hover state and all highlights, fires one StartFightEventArgs
        /// per remaining player source that differs from the chosen target, then destroys the
        /// arrows and empties the source list.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (this._isDraging)
            {
                if (this._TempScreenPos != null)
                {
                    foreach (KeyValuePair<City, Vector2> pair in this._TempScreenPos)
                    {
                        this._allCityScreenPosUI.Add(pair.Key, pair.Value);
                    }
                    this._TempScreenPos.Clear();
                }
                this.IsStartAdd = false;
                this.Addtime = 0f;
                this.IsAddReady = false;
                this.hoverPos = Vector2.zero;
                foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPosUI)
                {
                    pair2.Key.transform.gameObject.transform.Find("City/Plane").gameObject.SetActive(false);
                }
                for (int i = 0; i < this._from.Count; i++)
                {
                    // Nothing is sent if no target was chosen. Example: sources A and B with
                    // target B sends only A to B. Each event carries the source CityId, the target
                    // CityId and the source CampId, with a row 16 sound per send.
                    if (((this._from[i].GetCityData().CampId == 0) && (this._chooseCity.choosecity != null)) && (this._from[i] != this._chooseCity.choosecity))
                    {
                        this._to = this._chooseCity.choosecity;
                        if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                        {
                            TBAudio dataRow = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(16);
                            base.PlayUISound(dataRow.AudioName);
                        }
                        GameEntry.Event.Fire(this, StartFightEventArgs.Create(this._from[i].GetCityData().CityId, this._to.GetCityData().CityId, this._from[i].GetCityData().CampId));
                    }
                }
                foreach (Arrow arrow in this.m_Arrow)
                {
                    if (arrow != null)
                    {
                        UnityEngine.Object.Destroy(arrow.arrow);
                    }
                }
                // Clearing here lets the next OnBeginDrag start from an empty selection.
                this._from.Clear();
                this.m_Arrow.Clear();
                this._isDraging = false;
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Recomputes troop counts every 0.2 s, then each frame lays out the bar left to right.
        /// Each camp's segment width eases toward its share of AllCount, and each interval object
        /// is placed at the right end of its segment.
        /// </summary>
        public void Occupy()
        {
            this.time += Time.deltaTime;
            if (this.time > 0.2f)
            {
                this.UpdateArmysData();
                this.time = 0f;
            }
            for (int i = 0; i < this.m_CampDataFake.Count; i++)
            {
                // Share is this camp's troops over all troops counted. Example: 30 of 120 gives
                // 0.25, and with ContentWidth 600 the segment settles at 150 units.
                float share = this.m_CampDataFake[i].ArrmyCount / this.AllCount;
                if (i == 0)
                {
                    // The first segment starts at Content's x minus half its width; each later one
                    // starts where the previous interval object begins plus that object's width.
                    this.m_CampDataFake[i].UiEntry.GetComponent<RectTransform>().anchoredPosition = new Vector2(this.Content.GetComponent<RectTransform>().anchoredPosition.x - (this.Content.GetComponent<RectTransform>().sizeDelta.x / 2f), this.Content.GetComponent<RectTransform>().anchoredPosition.y);
                }
                else
                {
                    this.m_CampDataFake[i].UiEntry.GetComponent<RectTransform>().anchoredPosition = new Vector2(this.m_CampDataFake[i - 1].UiEntryInterval.GetComponent<RectTransform>().anchoredPosition.x + this.m_CampDataFake[i - 1].UiEntryInterval.GetComponent<RectTransform>().sizeDelta.x, this.Content.GetComponent<RectTransform>().anchoredPosition.y);
                }
                // m_CampData and m_CampDataFake hold the same objects, so this eases the stored
                // value toward the share by Time.deltaTime * 5 each frame; at 60 fps that closes
                // about 8% of the gap per frame.
                this.m_CampDataFake[i].lerpVelue = Mathf.Lerp(this.m_CampData[i].lerpVelue, share, Time.deltaTime * 5f);
                if (this.m_CampDataFake[i].lerpVelue > 0.999f)
                {
                    this.m_CampDataFake[i].lerpVelue = 1f;
                }
                this.m_CampDataFake[i].UiEntry.GetComponent<RectTransform>().sizeDelta = new Vector2(this.ContentWidth * this.m_CampDataFake[i].lerpVelue, this.Content.GetComponent<RectTransform>().sizeDelta.y);
                // A later segment under 1% wide puts its interval object on top of the previous
                // one, so an almost empty camp adds no visible gap.
                if (i > 0 && this.m_CampDataFake[i].lerpVelue < 0.01f)
                {
                    this.m_CampDataFake[i].UiEntryInterval.GetComponent<RectTransform>().anchoredPosition = this.m_CampDataFake[i - 1].UiEntryInterval.GetComponent<RectTransform>().anchoredPosition;
                }
                else
                {
                    this.m_CampDataFake[i].UiEntryInterval.GetComponent<RectTransform>().anchoredPosition = new Vector2(this.m_CampDataFake[i].UiEntry.GetComponent<RectTransform>().anchoredPosition.x + this.m_CampDataFake[i].UiEntry.GetComponent<RectTransform>().sizeDelta.x, this.Content.GetComponent<RectTransform>().anchoredPosition.y);
                }
            }
        }

        /// <summary>
        /// Loops the hand hint: at full size on PlayerPos it shrinks to 0.5 over 0.7 s, slides to
        /// NearPos over 0.5 s, then grows to 0.6 over 0.5 s, about 1.7 s per cycle. The coroutine
        /// runs until OnUpdate stops it when a drag begins.
        /// </summary>
        private IEnumerator HandMove()
        {
            float SmallTime = 0.7f;
            float MoveTime = 0.5f;
            float BigTime = 0.5f;
            this.Hand.SetActive(true);
            // ReflashUi fills NearPos before requesting the hint, so this search runs only if
            // NearPos is still zero at that point.
            if (this.NearPos == Vector2.zero)
            {
                foreach (KeyValuePair<City, Vector2> pair in this._allCityScreenPos)
                {
                    if (pair.Key.GetCityData().CampId == 0)
                    {
                        this.PlayerPos = pair.Value;
                        break;
                    }
                }
                foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPos)
                {
                    if (pair2.Key.GetCityData().CampId == -1)
                    {
                        Vector2 value = pair2.Value;
                        if (this.Distance != 0f)
                        {
                            if (this.Distance >= Vector2.Distance(this.PlayerPos, value))
                            {
                                this.Distance = Vector2.Distance(this.PlayerPos, value);
                                this.NearPos = value;
                            }
                        }
                        else
                        {
                            this.Distance = Vector2.Distance(this.PlayerPos, value);
                        }
                    }
                }
                RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), this.NearPos, this.m_Camera, out this.NearPos);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), this.PlayerPos, this.m_Camera, out this.PlayerPos);
            }
            while (true)
            {
                // Scale and position are reset each cycle because the tweens leave the hand small
                // and at NearPos.
                this.Hand.GetComponent<RectTransform>().transform.localScale = new Vector3(1f, 1f, 1f);
                this.Hand.GetComponent<RectTransform>().anchoredPosition = this.PlayerPos;
                this.Hand.GetComponent<RectTransform>().transform.DOScale(new Vector3(0.5f, 0.5f, 1f), SmallTime);
                yield return new WaitForSeconds(SmallTime);
                this.Hand.GetComponent<RectTransform>().DOAnchorPos(this.NearPos, MoveTime, false);
                yield return new WaitForSeconds(MoveTime);
                this.Hand.GetComponent<RectTransform>().transform.DOScale(new Vector3(0.6f, 0.6f, 1f), BigTime);
                yield return new WaitForSeconds(BigTime);
            }
        }

        /// <summary>
        /// Resets and rebuilds the hint end points and the troop bar entries. The hint runs from
        /// the first CampId 0 city found to the nearest CampId -1 city, and one bar entry is made
        /// per camp index up to the highest camp present.
        /// </summary>
        public void ReflashUi()
        {
            this.m_CampData = new List<CampData>();
            this.m_CampDataFake = new List<CampData>();
            this.AllCount = 0f;
            this.Count = 0;
            this.PlayerPos = Vector2.zero;
            this.NearPos = Vector2.zero;
            this.Distance = 0f;
            this.IsOverHandMove = false;
            foreach (KeyValuePair<City, Vector2> pair in this._allCityScreenPos)
            {
                if (pair.Key.GetCityData().CampId == 0)
                {
                    this.PlayerPos = pair.Value;
                    break;
                }
            }
            foreach (KeyValuePair<City, Vector2> pair2 in this._allCityScreenPos)
            {
                if (pair2.Key.GetCityData().CampId == -1)
                {
                    Vector2 vector2 = pair2.Value;
                    // Distance 0 marks no candidate yet, so the first CampId -1 city is taken
                    // outright. Using >= means an equally near city found later replaces the
                    // earlier one.
                    if (this.Distance != 0f)
                    {
                        if (this.Distance >= Vector2.Distance(this.PlayerPos, vector2))
                        {
                            this.Distance = Vector2.Distance(this.PlayerPos, vector2);
                            this.NearPos = vector2;
                        }
                    }
                    else
                    {
                        this.Distance = Vector2.Distance(this.PlayerPos, vector2);
                        this.NearPos = vector2;
                    }
                }
            }
            // Both end points are converted from screen space into the form's local space, since
            // HandMove sets anchored positions.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), this.NearPos, this.m_Camera, out this.NearPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(base.GetComponent<RectTransform>(), this.PlayerPos, this.m_Camera, out this.PlayerPos);
            // Makes the next OnUpdate start the HandMove coroutine.
            this.IsStartHandMove = true;
            // A temporary entry per city holding its camp and troop count; CampId 0 entries also
            // take the Player.ArmyColor setting.
            List<CampData> list = new List<CampData>();
            foreach (KeyValuePair<int, City> pair3 in this.game.cities)
            {
                CampData item = new CampData();
                if (pair3.Value.GetCityData().CampId == 0)
                {
                    // Example: cities owned by camps 0 and 2 give Count 3, so entries 0, 1 and 2
                    // are built, and entry 1 stays at 0 troops.
                    this.Count = Math.Max(this.Count, 1);
                    item.CampID = 0;
                    item.ArrmyCount = pair3.Value.GetCityData().ArmyNum;
                    item.ArrmyColor = GameEntry.Setting.GetString("Player.ArmyColor");
                }
                else if (pair3.Value.GetCityData().CampId == 1)
                {
                    this.Count = Math.Max(this.Count, 2);
                    item.CampID = 1;
                    item.ArrmyCount = pair3.Value.GetCityData().ArmyNum;
                }
                else if (pair3.Value.GetCityData().CampId == 2)
                {
                    this.Count = Math.Max(this.Count, 3);
                    item.CampID = 2;
                    item.ArrmyCount = pair3.Value.GetCityData().ArmyNum;
                }
                else if (pair3.Value.GetCityData().CampId == 3)
                {
                    this.Count = Math.Max(this.Count, 4);
                    item.CampID = 3;
                    item.ArrmyCount = pair3.Value.GetCityData().ArmyNum;
                }
                else if (pair3.Value.GetCityData().CampId == 4)
                {
                    this.Count = Math.Max(this.Count, 5);
                    item.CampID = 4;
                    item.ArrmyCount = pair3.Value.GetCityData().ArmyNum;
                }
                list.Add(item);
            }
            GameFramework.DataTable.IDataTable<TBPropColor> dataTable = GameEntry.DataTable.GetDataTable<TBPropColor>();
            // Count is one past the highest of camps 0 to 4 that owns a city. One bar entry is
            // created per camp up to it, with CampID values 0 to Count-1, and troops are summed
            // only into entries whose CampID matches.
            for (int i = 0; i < this.Count; i++)
            {
                CampData item = new CampData();
                item.CampID = i;
                item.ArrmyCount = 0;
                item.lerpVelue = 0f;
                // Each entry gets its own PlayerItem segment and PlayerJianGeTiao interval object
                // under ContentFr. The same object goes into both lists, so updates through either
                // list reach both.
                item.UiEntry = UnityEngine.Object.Instantiate<GameObject>(this.PlayerItem, this.ContentFr.transform);
                item.UiEntryInterval = UnityEngine.Object.Instantiate<GameObject>(this.PlayerJianGeTiao, this.ContentFr.transform);
                item.UiEntry.SetActive(true);
                item.UiEntryInterval.SetActive(true);
                // The segment color comes from the camp's TBPropColor row, from its PlaneColor hex
                // string prefixed with '#'; a camp missing from _campColorDict keeps the prefab's
                // color.
                foreach (KeyValuePair<int, int> pair5 in this.game._campColorDict)
                {
                    if (item.CampID == pair5.Key)
                    {
                        TBPropColor color = dataTable.GetDataRow(pair5.Value);
                        ColorUtility.TryParseHtmlString("#" + color.PlaneColor, out Color barColor);
                        item.ArrmyColor = color.PlaneColor.ToString();
                        item.UiEntry.GetComponent<Image>().color = barColor;
                        break;
                    }
                }
                this.m_CampData.Add(item);
                this.m_CampDataFake.Add(item);
            }
            for (int j = 0; j < list.Count; j++)
            {
                for (int k = 0; k < this.m_CampData.Count; k++)
                {
                    if (list[j].CampID == this.m_CampData[k].CampID)
                    {
                        this.m_CampData[k].ArrmyCount += list[j].ArrmyCount;
                        break;
                    }
                }
            }
            // Occupy scales every segment against this width, read once here.
            this.ContentWidth = this.Content.GetComponent<RectTransform>().sizeDelta.x;
        }

        /// <summary>
        /// Destroys both status icons of every city and empties their list; does nothing when the
        /// list is null or empty.
        /// </summary>
        public void RemoveUi()
        {
            if (this.m_StopObj == null || this.m_StopObj.Count == 0)
                return;
            for (int i = 0; i < this.m_StopObj.Count; i++)
            {
                UnityEngine.Object.Destroy(this.m_StopObj[i].AddObj);
                UnityEngine.Object.Destroy(this.m_StopObj[i].StopObjs);
            }
            this.m_StopObj.Clear();
        }

        /// <summary>
        /// Keeps one StopData entry per player city, keyed by CityId, with IsStop true when its
        /// troops reach upperLimit, then applies the entries to the icons via AddShow. Entries for
        /// cities that left camp 0 are kept, and AddShow hides their icons.
        /// </summary>
        public void UpdataUI()
        {
            foreach (KeyValuePair<City, Vector2> pair in this._allCityScreenPos)
            {
                bool found = false;
                if (pair.Key.GetCityData().CampId == 0)
                {
                    // Example: with upperLimit 50, a city holding 49 gets IsStop false (JiaHao
                    // icon), and one holding 50 gets IsStop true (Stop icon).
                    if (pair.Key.GetCityData().ArmyNum < this.upperLimit)
                    {
                        if (this.m_StopData.Count == 0)
                        {
                            StopData item = new StopData();
                            item.Citys = pair.Key;
                            item.IsStop = false;
                            this.m_StopData.Add(item);
                        }
                        else
                        {
                            for (int k = 0; k < this.m_StopData.Count; k++)
                            {
                                if (this.m_StopData[k].Citys.GetCityData().CityId == pair.Key.GetCityData().CityId)
                                {
                                    if (this.m_StopData[k].IsStop)
                                    {
                                        this.m_StopData[k].IsStop = false;
                                    }
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                StopData data2 = new StopData();
                                data2.Citys = pair.Key;
                                data2.IsStop = false;
                                this.m_StopData.Add(data2);
                            }
                        }
                    }
                    else if (this.m_StopData.Count == 0)
                    {
                        StopData data3 = new StopData();
                        data3.Citys = pair.Key;
                        data3.IsStop = true;
                        this.m_StopData.Add(data3);
                    }
                    else
                    {
                        for (int m = 0; m < this.m_StopData.Count; m++)
                        {
                            if (this.m_StopData[m].Citys.GetCityData().CityId == pair.Key.GetCityData().CityId)
                            {
                                if (!this.m_StopData[m].IsStop)
                                {
                                    this.m_StopData[m].IsStop = true;
                                }
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            StopData data4 = new StopData();
                            data4.Citys = pair.Key;
                            data4.IsStop = true;
                            this.m_StopData.Add(data4);
                        }
                    }
                }
            }
            this.AddShow();
        }

        /// <summary>
        /// Rebuilds each camp's troop total from city garrisons plus armies in transit, and
        /// rebuilds AllCount as the sum of every troop counted, including those of camps without a
        /// bar entry.
        /// </summary>
        public void UpdateArmysData()
        {
            for (int i = 0; i < this.m_CampData.Count; i++)
            {
                // Totals are zeroed first because they are rebuilt from scratch every 0.2 s.
                this.m_CampData[i].ArrmyCount = 0;
            }
            this.AllCount = 0f;
            int unownedArmy = 0;
            foreach (KeyValuePair<int, City> pair in this.game.cities)
            {
                for (int j = 0; j < this.m_CampData.Count; j++)
                {
                    if (this.m_CampData[j].CampID == pair.Value.GetCityData().CampId)
                    {
                        this.m_CampData[j].ArrmyCount += pair.Value.GetCityData().ArmyNum;
                        this.AllCount += pair.Value.GetCityData().ArmyNum;
                    }
                }
                // Cities with a negative CampId have no bar entry. Their troops still go into
                // AllCount through unownedArmy, so the visible segments sum to less than the full width
                // while such cities hold troops.
                if (pair.Value.GetCityData().CampId < 0)
                {
                    unownedArmy += pair.Value.GetCityData().ArmyNum;
                }
            }
            // Armies in transit count for their Camp's entry. Every army adds to AllCount even
            // when no entry matches its camp.
            if (this.game.ArmiesList.Count != 0)
            {
                for (int k = 0; k < this.game.ArmiesList.Count; k++)
                {
                    for (int m = 0; m < this.m_CampData.Count; m++)
                    {
                        if (this.game.ArmiesList[k].Camp == this.m_CampData[m].CampID)
                        {
                            this.m_CampData[m].ArrmyCount += this.game.ArmiesList[k].totalNum;
                        }
                    }
                    this.AllCount += this.game.ArmiesList[k].totalNum;
                }
            }
            this.AllCount += unownedArmy;
            // On the first count after opening, each segment jumps straight to its share instead
            // of easing up from zero.
            if (this.isFirst)
            {
                for (int n = 0; n < this.m_CampData.Count; n++)
                {
                    this.m_CampData[n].lerpVelue = this.m_CampData[n].ArrmyCount / this.AllCount;
                }
                this.isFirst = false;
            }
            for (int n = 0; n < this.m_CampData.Count; n++)
            {
                this.m_CampData[n].UiEntry.SetActive(true);
                this.m_CampData[n].UiEntryInterval.SetActive(true);
                // Copies the new totals into the list that Occupy reads; both lists refer to the
                // same entries.
                this.m_CampDataFake[n].ArrmyCount = this.m_CampData[n].ArrmyCount;
            }
        }
    }
}
