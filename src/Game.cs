/*
 * Runs one level-based territory battle. Start reads the saved stage, subscribes to framework
 * events and loads the level's scene. The load-success handler then captures the camera, builds
 * camp colours and looks, and requests city entities; their show-success events fill the cities
 * map. A game-start event moves the camera and, once the field-of-view tween ends, sets the battle
 * running, so Update advances armies and checks for a win or loss. Fight events add armies, and
 * finished armies are destroyed and removed. OpenMainUI settles a finished level and either
 * rebuilds cities in the same scene or switches scene. Camp ids key the lookups: 0 is the player,
 * 1..n are AI slots and -1 is neutral.
 */
using DG.Tweening;
using GameFramework;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// A plain class driven from outside: the owner calls Start once, Update on each logic frame,
    /// and Shutdown to drop the event subscriptions that Start made.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// 当前的关卡ID
        /// </summary>
        public int CurrentStageId;
        /// <summary>
        /// 当前增量ID
        /// </summary>
        public int IncreaseId;
        /// <summary>
        /// 当前最大兵数ID
        /// </summary>
        public int AmryNumId;
        /// <summary>
        /// 玩家的兵种颜色ID
        /// </summary>
        public int PlayerColorId;
        /// <summary>
        /// 战斗状态
        /// </summary>
        private enum BattleStatus : byte
        {
            BS_START,       // 游戏开始
            BS_RUNING,      // 游戏运行
            BS_END,         // 游戏结束
        }
        /// <summary>
        /// 是否游戏结束
        /// </summary>
        private bool _isGameOver;
        /// <summary>
        /// 产生的ID
        /// </summary>
        private static int s_generateExpeditionId = 0;
        /// <summary>
        /// 地图上的城市
        /// </summary>
        public Dictionary<int,City> cities;
        /// <summary>
        /// 所有兵的列表
        /// </summary>
        public List<Army> ArmiesList;
        /// <summary>
        /// 当前的状态
        /// </summary>
        private BattleStatus _status = BattleStatus.BS_END;
        /// <summary>
        /// 当前场景名称
        /// </summary>
        private string _currentSceneName = string.Empty;
        /// <summary>
        /// 城市节点
        /// </summary>
        private Dictionary<int, Transform> citiRoots;
        /// <summary>
        /// 已经占领过的城市的数据
        /// </summary>
        public class PlayerOccpy
        {
            /// <summary>
            /// The scene object found by the saved plane name; RefreshOcppyCity repaints its Plane
            /// child.
            /// </summary>
            public GameObject obj;
            /// <summary>
            /// Camp id copied from the saved entry.
            /// </summary>
            public int CampID;
        }
        /// <summary>
        /// Filled by ShowCityLast and cleared on every scene switch, so RefreshOcppyCity only
        /// repaints planes that came from the current scene's saved data.
        /// </summary>
        private List<PlayerOccpy> PlayerOccpys;
        /// <summary>
        /// 临时列表
        /// </summary>
        private List<Army> _removes;
        /// <summary>
        /// 当前摄像机
        /// </summary>
        private Transform _currentCamera;
        /// <summary>
        /// 将要跳转的摄像机
        /// </summary>
        private Transform _targetCamera;
        /// <summary>
        /// 初始位置
        /// </summary>
        private Vector3 _originPosition;
        /// <summary>
        /// 初始旋转角度
        /// </summary>
        private Quaternion _originRot;
        /// <summary>
        /// 初始FOV
        /// </summary>
        private float _originFOV;
        /// <summary>
        /// 该局游戏下的场景节点
        /// </summary>
        private Transform _levelRoot;
        /// <summary>
        /// 是否是失败退回，是则不更新阵营和城市数据
        /// </summary>
        private bool _needResetCity = false;
        /// <summary>
        /// 是否第一次加载
        /// </summary>
        private bool hasSwitchedScene = false;
        /// <summary>
        /// 是否游戏结束
        /// </summary>
        public bool IsOver()
        {
            return _isGameOver;
        }
        /// <summary>
        /// 每关的AI代理列表
        /// </summary>
        private List<AIAgent> aIAgents;
        /// <summary>
        /// 阵营颜色
        /// </summary>
        public Dictionary<int, int> _campColorDict;
        /// <summary>
        /// 阵营建筑
        /// </summary>
        private Dictionary<int, string> _campCityLookDict;
        /// <summary>
        /// 阵营兵
        /// </summary>
        private Dictionary<int, string> _campSoldierLookDict;
        /// <summary>
        /// 默认颜色
        /// </summary>
        public Color defaultColor;
        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            // Order matters: every collection is allocated and every event subscribed before
            // InitMainUI runs, because InitMainUI calls CleanUp on these collections and may start
            // a scene load whose success handler uses them.
            CurrentStageId = GameEntry.Setting.GetInt("Player.Stage");   // 当前关
            ArmiesList = new List<Army>();
            cities = new Dictionary<int, City>();
            citiRoots = new Dictionary<int, Transform>();
            _removes = new List<Army>();
            aIAgents = new List<AIAgent>();
            _campColorDict = new Dictionary<int, int>();
            _campCityLookDict = new Dictionary<int, string>();
            _campSoldierLookDict = new Dictionary<int, string>();
            PlayerOccpys = new List<PlayerOccpy>();
            _needResetCity = false;
            hasSwitchedScene = false;
            // 注册事件
            GameEntry.Event.Subscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Subscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Subscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Subscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);
            GameEntry.Event.Subscribe(GameStartEventArgs.EventId, OnBattleStart);
            GameEntry.Event.Subscribe(StartFightEventArgs.EventId, OnFight);
            GameEntry.Event.Subscribe(ShowEntitySuccessEventArgs.EventId, OnShowEntities);
            GameEntry.Event.Subscribe(CampChangedEventArgs.EventId, OnCampChanged);
            //打开主界面UI
            InitMainUI();

            // A fixed row of the colour table supplies defaultColor; the table stores the hex
            // value without '#', so the prefix is added before parsing.
            TBPropColor defaultColorRow = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(99999);
            ColorUtility.TryParseHtmlString($"#{defaultColorRow.PlaneColor}",out defaultColor);
            isChangeBgMusic = false;
            // Background music plays only when the music setting is on, looped with a one-second
            // fade-in on the Scene sound group.
            if (GameEntry.Setting.GetBool("Player.Music"))
            {
                GameFramework.Sound.PlaySoundParams playSoundParams = GameFramework.Sound.PlaySoundParams.Create();
                playSoundParams.Loop = true;
                playSoundParams.FadeInSeconds = 1;
                string uiAudioPath = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(5).AudioName);
                GameEntry.Sound.PlaySound(uiAudioPath,"Scene",playSoundParams);

            }
            //振动
            MoreMountains.NiceVibrations.MMVibrationManager.SetHapticsActive(GameEntry.Setting.GetBool("Player.Shock"));
        }
        /// <summary>
        /// 清理战场
        /// </summary>
        private void CleanUp()
        {
            // Setting BS_END first stops Update from touching armies while they are destroyed.
            // Cities, citiRoots and AI agents are left alone; CleanCity and StopAI handle those.
            _status = BattleStatus.BS_END;
            foreach (var army in ArmiesList)
            {
                army.Destroy();
            }
            ArmiesList.Clear();
            _removes.Clear();
            // The camp maps are emptied here, so a later Init* call that fills them with Add
            // starts from an empty map and cannot hit a duplicate key.
            _campColorDict.Clear();
            _campCityLookDict.Clear();
            _campSoldierLookDict.Clear();
        }
        private void CleanCity()
        {
            // Each city entity is hidden by its entity id before the maps are cleared. citiRoots
            // must be empty before InitCities runs, because its Add throws on a repeated city id.
            foreach (var city in cities)
            {
                GameEntry.Entity.HideEntity(city.Value.GetCityData().Id);
            }
            cities.Clear();
            citiRoots.Clear();
        }
        /// <summary>
        /// 初始化主UI界面
        /// </summary>
        private void InitMainUI()
        {
            // The scene is loaded only when the level's scene name differs from _currentSceneName.
            // The cities are then built by OnLoadSceneSuccess, not here.
            CleanUp();
            var dataRow = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId);
            if (dataRow.SceneName != _currentSceneName)
            {
                // 当前的场景不是正在展示的就加载要的场景
                SwitchScene(dataRow.SceneName);
                _currentSceneName = dataRow.SceneName;
            }
            // 打开游戏主ui
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GameUIPanel"), Constant.UIGroupNames.DefaultGroup);
        }
        /// <summary>
        /// 通关完成时调用
        /// </summary>
        /// <param name="isWin"></param>
        public void OpenMainUI(bool isWin = false,bool IsJump = true)
        {
            // Armies and camp maps are cleared and all AI agents destroyed before any settlement;
            // InitCities creates a fresh set of agents later.
            CleanUp();
            StopAI();    // 暂停AI工作
            _needResetCity = true;
            
            var tbTable = GameEntry.DataTable.GetDataTable<TBLevel>();
            var dataRow = tbTable.GetDataRow(CurrentStageId);
            // isopenui stays true except on a win with IsJump false.
            bool isopenui = true;
            var levelData = GameEntry.DataTable.GetDataTable<TBLevel>().GetAllDataRows();
            if (isWin)
            {
                //SDK上传结算数据
                overTime = Time.realtimeSinceStartup;
                // Play time is the floored count of real seconds since OnBattleStart recorded
                // startTime, e.g. 12.7 s gives 12.
                int spTime = Mathf.FloorToInt(overTime - startTime);
                for (int j = 0; j < levelData.Length; j++)
                {
                    // The level row is found by scanning all rows for the current id. On a win its
                    // LevelReward is sent unchanged, as a string, together with the play time.
                    if (CurrentStageId == levelData[j].Id)
                    {
                        int id = levelData[j].LevelReward;
                        MelneTec.AdManager.Instance.SendStageSettlementEvent(1, id.ToString(), spTime);
                        break;
                    }
                }
                    
                
                // 当前关数增加
                if (IsJump)
                {
                    // IsJump true advances to the row's NextLevel; false rereads the saved stage
                    // and stops the main UI from opening at the end.
                    CurrentStageId = dataRow.NextLevel;
                }
                else
                {
                    CurrentStageId = GameEntry.Setting.GetInt("Player.Stage");
                    isopenui = false;
                }
                // The new stage is saved and the level row reread, so from here on dataRow
                // describes the level about to be played.
                GameEntry.Setting.SetInt("Player.Stage", CurrentStageId);
                dataRow = tbTable.GetDataRow(CurrentStageId);
                //刷新上一关的设置
                ShowCityLast();

                CleanCity();

                bool isSameScene = true;
                // A different scene goes through SwitchScene, whose load-success callback rebuilds
                // colours, looks and cities; the same-scene rebuild below is then skipped.
                if (dataRow.SceneName != _currentSceneName)
                {
                    // 当前的场景不是正在展示的就加载要的场景
                    _needResetCity = false;
                    isSameScene = false;
                    SwitchScene(dataRow.SceneName);
                    _currentSceneName = dataRow.SceneName;
                }
                if (isSameScene)
                {
                    // CleanUp emptied these maps at the start of this method, so the same-scene
                    // path rebuilds colours and looks here from the new level's slots.
                    if (_campColorDict.Count <= 0)
                    {
                        PlayerColorId = int.Parse(GameEntry.Setting.GetString("Player.ArmyColor"));
                        InitCampColors();
                    }
                    if (_campCityLookDict.Count <= 0 || _campSoldierLookDict.Count <= 0) 
                    {
                        InitCampLooks();
                    }
                    //胜利需要重新生成城市，刷新棋盘
                    if (_needResetCity)
                    {
                        InitCities();
                        _needResetCity = false;
                    }
                    else
                    {
                        ResetSelfCityData();
                    }
                    
                }
            }
            else
            {
                //SDK上传结算数据

                overTime = Time.realtimeSinceStartup;
                int spTime = Mathf.FloorToInt(overTime - startTime);
                
                for (int j = 0; j < levelData.Length; j++)
                {
                    if (CurrentStageId == levelData[j].Id)
                    {
                        // On a loss the reported id is LevelReward divided by ten with integer
                        // division, e.g. 250 gives 25. The stage is not changed.
                        int id = levelData[j].LevelReward/10;
                        MelneTec.AdManager.Instance.SendStageSettlementEvent(1, id.ToString(), spTime);
                        break;
                    }
                }
                    

                //失败重新生成城市，刷新棋盘
                _needResetCity = false;
                CleanCity();
                InitCities();
                InitCampColors();
            }
            
            //打开主界面UI
            if (isopenui)
            {
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GameUIPanel"), Constant.UIGroupNames.DefaultGroup);
            }
            
        }
        /// <summary>
        /// 设置玩家城市颜色
        /// </summary>
        public void SetPlayerColor()
        {
            // The map is cleared first because InitCampColors uses Add, which would throw on the
            // key 0 already present; the rebuild also picks up a changed Player.ArmyColor setting.
            _campColorDict.Clear();
            InitCampColors();
            foreach (var item in cities)
            {
                City city = item.Value;
                // Only non-neutral cities (camp 0 and AI camps) are recoloured. Both the Plane
                // under the city's root and the City child of the entity are changed, through the
                // material slot named Unoccupied.
                if(city.GetCityData().CampId >= 0)
                {
                    MeshRenderer plane = GetCityRoot(city.GetCityData().CityId).Find("Plane").gameObject.GetComponent<MeshRenderer>();
                    city.SetMaterialColor(plane, city.GetCityColor(1), "Unoccupied");
                    MeshRenderer cityRen = city.transform.Find("City").gameObject.GetComponent<MeshRenderer>();
                    city.SetMaterialColor(cityRen, city.GetCityColor(1), "Unoccupied");
                }
            }

            // Planes remembered from the saved previous-level data are then repainted in the new
            // player colour.
            RefreshOcppyCity(PlayerColorId);
        }
        /// <summary>
        /// 刷新玩家城市建筑
        /// </summary>
        public void SetPlayerCity()
        {
            var lookstr = GameEntry.Setting.GetString("Player.Buliding");
            // The indexer overwrites camp 0's look without throwing, unlike the Add in
            // InitCampLooks. Every city currently held by camp 0 then gets ChangeCityMod(0).
            _campCityLookDict[0] = lookstr;
            foreach (var item in cities)
            {
                var cityData = item.Value.GetCityData();
                if(cityData.CampId == 0)
                {
                    cityData.ChangeCityMod(0);
                }
            }
        }
        /// <summary>
        /// 刷新兵种
        /// </summary>
        public void SetSoldierLook()
        {
            // Clearing is required because InitSoliderLook adds key 0 and each AI key with Add.
            _campSoldierLookDict.Clear();
            InitSoliderLook();
            
        }
        /// <summary>
        /// 逻辑帧
        /// </summary>
        /// <param name="elapseSeconds"></param>
        /// <param name="realElapseSeconds"></param>
        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (_isGameOver) return;
            
            // Armies move and the result is checked only in BS_RUNING, which begins when the
            // camera tween started by OnBattleStart completes; BS_START and BS_END freeze both.
            if (_status == BattleStatus.BS_RUNING)
            {
                UpdateExpedition(elapseSeconds, realElapseSeconds);
                CheckGame();
            }
            
        }
        /// <summary>
        /// 更新所有兵
        /// </summary>
        /// <param name="elapseSeconds"></param>
        /// <param name="realElapseSeconds"></param>
        private void UpdateExpedition(float elapseSeconds, float realElapseSeconds)
        {
            // Finished armies are collected into the reusable _removes buffer and removed after
            // the loop, because removing from ArmiesList while enumerating it would throw.
            _removes.Clear();
            foreach (var army in ArmiesList)
            {
                army.Update(elapseSeconds, realElapseSeconds);
                if (army.IsFinished()) _removes.Add(army);
            }
            foreach (var item in _removes)
            {
                item.Destroy();
                ArmiesList.Remove(item);
            }
        }
        
        /// <summary>
        /// 检查游戏状态
        /// </summary>
        private void CheckGame()
        {
            // hasAI becomes true if any army in flight belongs to a camp above 0; the loop stops
            // at the first such army.
            bool hasAI = false;
            if (ArmiesList.Count > 0)
            {
                foreach (var item in ArmiesList)
                {
                    hasAI = item.Camp > 0;   // 因为阵营0一定是玩家所属
                    if (hasAI) break;
                }
            }
            //玩家没有城市的情况下
            bool loseResult = true;
            // Loss means no city has camp 0. An empty cities map also counts as a loss.
            foreach (var item in cities)
            {
                if (item.Value.GetCityData().CampId == 0)
                {
                    loseResult = false;
                    break;
                }
            }
            if (loseResult)
            {
                // On either result the status goes to BS_END first, so later frames skip this
                // check. AI agents are then destroyed, BattleOverEventArgs reports the outcome,
                // the result panel opens and the camera returns to its captured origin.
                _status = BattleStatus.BS_END;
                StopAI();    // 暂停AI工作

                GameEntry.Event.Fire(this, BattleOverEventArgs.Create(false));
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("LostPanel"), Constant.UIGroupNames.DefaultGroup, true);
                ResetCamera();
                return;
            }
            //胜利判断
            bool winResult = true;

            // Win means no city has an AI camp and no AI army is still moving. Neutral cities have
            // camp -1, so they need not be taken; e.g. cities with camps 0, -1 and 0, plus only
            // camp-0 armies, count as a win.
            foreach (var item in cities)
            {
                if (item.Value.GetCityData().CampId > 0)
                {
                    winResult = false;
                    break;
                }
            }
            if(!hasAI && winResult)
            {
                _status = BattleStatus.BS_END;
                StopAI();
                GameEntry.Event.Fire(this, BattleOverEventArgs.Create(true));
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("WinPanel"), Constant.UIGroupNames.DefaultGroup, true);
                ResetCamera();
            }
        }
        /// <summary>
        /// 重置摄像机
        /// </summary>
        public void ResetCamera()
        {
            // Position and rotation snap back to the values captured on scene load, while the
            // field of view tweens back over one second with DOTween. _currentCamera must already
            // have been set by OnLoadSceneSuccess.
            _currentCamera.localPosition = _originPosition;
            _currentCamera.localRotation = _originRot;
            _currentCamera.GetComponent<Camera>().DOFieldOfView(_originFOV, 1);
        }
       
        /// <summary>
        /// 关闭
        /// </summary>
        public void Shutdown()
        {
            // Mirrors the eight subscriptions made in Start.
            GameEntry.Event.Unsubscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Unsubscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Unsubscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Unsubscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);
            GameEntry.Event.Unsubscribe(GameStartEventArgs.EventId, OnBattleStart);
            GameEntry.Event.Unsubscribe(StartFightEventArgs.EventId, OnFight);
            GameEntry.Event.Unsubscribe(ShowEntitySuccessEventArgs.EventId, OnShowEntities);
            GameEntry.Event.Unsubscribe(CampChangedEventArgs.EventId, OnCampChanged);
        }

        /// <summary>
        /// 跳转场景
        /// </summary>
        /// <param name="sceneName"></param>
        private void SwitchScene(string sceneName)
        {
            // Old city entities and remembered occupied planes are dropped before the load.
            CleanCity();
            PlayerOccpys.Clear();
            // The saved previous-level city data survives the first scene load after Start, so
            // ShowCityLast can paint it then, and it is deleted on any later switch.
            if (GameEntry.Setting.HasSetting("Player.CityData")&&hasSwitchedScene)
            {
                GameEntry.Setting.RemoveSetting("Player.CityData");
            }
            hasSwitchedScene = true;
            // All entities are hidden, every loaded scene is unloaded and game speed is reset
            // before the new load starts.
            GameEntry.Entity.HideAllLoadingEntities();
            GameEntry.Entity.HideAllLoadedEntities();
            string[] loadedSceneAssetNames = GameEntry.Scene.GetLoadedSceneAssetNames();
            for (int i = 0; i < loadedSceneAssetNames.Length; i++)
            {
                GameEntry.Scene.UnloadScene(loadedSceneAssetNames[i]);
            }
            GameEntry.Base.ResetNormalGameSpeed();
            // Passing this as user data lets the load callbacks ignore events from loads started
            // elsewhere.
            GameEntry.Scene.LoadScene(AssetUtility.GetSceneAsset(sceneName), this);
        }
        /// <summary>
        /// 城市开始生成士兵
        /// </summary>
        private void StartSpawn()
        {
            // Called only from the completion of the camera tween in OnBattleStart, after the
            // status is already BS_RUNING.
            foreach (var item in cities)
            {
                item.Value.IsSpawn = true;
            }
        }
        /// <summary>
        /// 所有AI开始
        /// </summary>
        private void StartAI()
        {
            foreach (var item in aIAgents)
            {
                item.Start();
            }
        }
        /// <summary>
        /// 停止并销毁所有AI
        /// </summary>
        private void StopAI()
        {
            foreach (var item in aIAgents)
            {
                // Each agent is stopped and destroyed, then the list is emptied, so InitCities can
                // add a new set without keeping old agents.
                item.StopAndDstroy();
            }
            aIAgents.Clear();
        }
        /// <summary>
        /// 根据ID寻找城市
        /// </summary>
        /// <param name="cityId"></param>
        public City GetCityById(int cityId)
        {
            // The indexer throws KeyNotFoundException for an unknown id; the city must already
            // have been registered by OnShowEntities.
            return cities[cityId];
        }
        /// <summary>
        /// 根据ID寻找城市的节点
        /// </summary>
        /// <param name="cityId"></param>
        /// <returns></returns>
        public Transform GetCityRoot(int cityId)
        {
            // Roots are registered by InitCities before their entities are shown.
            return citiRoots[cityId];
        }
        public int GetColorIdByCamp(int camp)
        {
            // Keys come from InitCampColors: 0 for the player and 1..n for AI slots, so asking for
            // neutral camp -1 throws.
            return _campColorDict[camp];
        }
        public string GetCityLookByCamp(int camp)
        {
            // Key 0 holds the player's building setting; keys 1..n hold the AI look prefab names.
            return _campCityLookDict[camp];
        }
        public string GetSoldierLookByCamp(int camp)
        {
            return _campSoldierLookDict[camp];
        }
        /// <summary>
        /// 获取名称在配置中的位置（从1开始，0表示没有）
        /// </summary>
        /// <param name="slots"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private int GetIndex(string[] slots, string name)
        {
            // Returns a 1-based position so that 0 can mean absent, e.g. slots 3|7 and name 7 give
            // 2. The first match wins.
            int result = 0;
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i] == name)
                {
                    result = i + 1;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 初始化玩家和AI阵营的所有皮肤
        /// </summary>
        private void InitCampColorAndLook()
        {
            // All three fill their maps with Add, so the maps must be empty beforehand, as CleanUp
            // leaves them.
            InitCampColors();
            InitCampLooks();
            InitSoliderLook();
        }
        /// <summary>
        /// 初始化城市装饰
        /// </summary>
        private void InitCampLooks()
        {
            // AICityLook lists one shop row id per AI camp in camp order: entry i becomes camp
            // i+1, and its Prefab is stored as that camp's look.
            string[] slots = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId).AICityLook.Split('|');
            var tbTable = GameEntry.DataTable.GetDataTable<TBShop>();

            var buildingBase = GameEntry.Setting.GetString("Player.Buliding");//玩家的建筑
            _campCityLookDict.Add(0, buildingBase);
            for (int i = 0; i < slots.Length; i++)
            {
                var dataRow = tbTable.GetDataRow(int.Parse(slots[i]));
                _campCityLookDict.Add(i + 1, dataRow.Prefab);
            }
        }
        /// <summary>
        /// 初始化兵种
        /// </summary>
        private void InitSoliderLook()
        {
            // Same layout as InitCampLooks: key 0 takes the player's army setting, and
            // AISoldierLook entry i gives camp i+1's prefab.
            string[] slots = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId).AISoldierLook.Split('|');
            var tbTable = GameEntry.DataTable.GetDataTable<TBShop>();

            var soliderBase = GameEntry.Setting.GetString("Player.Army");//玩家的兵种
            _campSoldierLookDict.Add(0, soliderBase);
            for (int i = 0; i < slots.Length; i++)
            {
                var dataRow = tbTable.GetDataRow(int.Parse(slots[i]));
                _campSoldierLookDict.Add(i + 1, dataRow.Prefab);
            }
        }
        /// <summary>
        /// 初始化玩家和AI阵营颜色
        /// </summary>
        private void InitCampColors()
        {
            // PlayerColorId is reread from settings, and then the player's colour row lists the AI
            // colours. AI camp n gets the n-th id of AIColor, so that list needs at least as many
            // entries as the level has AI slots.
            PlayerColorId = int.Parse(GameEntry.Setting.GetString("Player.ArmyColor"));//玩家当前的颜色
            string[] slots = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId).AISlots.Split('|');
            var playerColorRow = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(PlayerColorId);//获取AI的颜色
            
            _campColorDict.Add(0, PlayerColorId);//把玩家的颜色放在初始0

            // Example: AISlots 103|105 and AIColor 4|6|8 give camp 1 colour 4 and camp 2 colour 6,
            // with camp 0 holding PlayerColorId.
            int aiCount = slots.Length;
            var aiColorIds = playerColorRow.AIColor.Split('|');
            int campId = 1;// 起始位置
            for (int i = 0; i < aiCount; i++)
            {
                _campColorDict.Add(campId, int.Parse(aiColorIds[i]));
                campId++;
            }
        }
        /// <summary>
        /// 生成城市
        /// </summary>
        private void InitCities()
        {
            // Needs _levelRoot from OnLoadSceneSuccess and an empty citiRoots. Entities are only
            // requested here; cities fills as their show events arrive.
            var dr = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId);
            var tbMap = GameEntry.DataTable.GetDataTable<TBLevelMap>();
            var tbUpgrade = GameEntry.DataTable.GetDataTable<TBUpgrade>();
            var tbShop = GameEntry.DataTable.GetDataTable<TBShop>();
            IncreaseId = GameEntry.Setting.GetInt("Player.ArmyAddSpeed");//增量的ID
            AmryNumId = GameEntry.Setting.GetInt("Player.ArmyCounts");//兵数ID
            string[] cityIds = dr.ConfigType.Split('|');//所有城市ID
            string[] AIslot = dr.AISlots.Split('|');//AI种类
            string[] playerslot = dr.PlayerSlots.Split('|');
            string[] AITypes = dr.LevelAIType.Split('|');
            string[] AICityLook = dr.AICityLook.Split('|');
            for (int i = 0; i < cityIds.Length; i++)
            {
                int cityId = int.Parse(cityIds[i]);
                TBLevelMap map = tbMap.GetDataRow(cityId);
                // Each city's scene root is found under the level root by the map row's
                // AIArmyLevel name, and its City child gives the spawn transform.
                var cityRoot = _levelRoot.Find(map.AIArmyLevel).transform;
                citiRoots.Add(cityId, cityRoot);
                Transform pos = cityRoot.Find("City");//位置
                int campId = -1;//阵营ID
                int soliderNum = dr.NeutralCityArmy;//士兵数量
                //玩家初始城市
                int index = GetIndex(playerslot, cityIds[i]);//获取此城市是否为初始城市
                if (index > 0)
                {
                    campId = 0;
                    //士兵数量
                    var tbData = tbUpgrade.GetDataRow(AmryNumId);
                    
                    var buildingBase = GameEntry.Setting.GetString("Player.Buliding");//玩家的建筑
                    // Player cities use the building setting as prefab and start with the
                    // Slot1Value of the upgrade row chosen by the ArmyCounts setting.
                    GameEntry.Entity.ShowCity(buildingBase, new CityData(GameEntry.Entity.GenerateId(), cityId)
                    {
                        Position = pos.position,
                        Rotation = pos.rotation,
                        Scale = pos.localScale,
                        PointId = map.Point,
                        CampId = campId,
                        CityId = cityId,
                        ArmyNum = tbData.Slot1Value,
                    });
                }
                else
                {
                    //电脑初始城市
                    index = GetIndex(AIslot, cityIds[i]);
                    if (index > 0)
                    {
                        // The AI slot's 1-based position becomes the camp id, matching the keys of
                        // _campColorDict, and that position minus one indexes LevelAIType and
                        // AICityLook.
                        campId = index;
                        AIAgent agent = new AIAgent();
                        agent.Init(int.Parse(AITypes[index - 1]),campId);
                        aIAgents.Add(agent);
                        // Every AI city starts with the Slot1Value of the upgrade row named by the
                        // level's AIArmyLevel.
                        soliderNum = tbUpgrade.GetDataRow(dr.AIArmyLevel).Slot1Value;
                        
                        string bulidID = AICityLook[index - 1];
                        var bulidLook = tbShop.GetDataRow(int.Parse(bulidID));
                        GameEntry.Entity.ShowCity(bulidLook.Prefab, new CityData(GameEntry.Entity.GenerateId(), cityId)
                        {
                            Position = pos.position,
                            Rotation = pos.rotation,
                            Scale = pos.localScale,
                            PointId = map.Point,
                            CampId = campId,
                            CityId = cityId,
                            ArmyNum = soliderNum
                        });
                    }
                    else
                    {
                        // Neutral cities keep camp -1, the level's NeutralCityArmy count and the
                        // City01 prefab.
                        GameEntry.Entity.ShowCity("City01", new CityData(GameEntry.Entity.GenerateId(), cityId)
                        {
                            Position = pos.position,
                            Rotation = pos.rotation,
                            Scale = pos.localScale,
                            PointId = map.Point,
                            CampId = campId,
                            CityId = cityId,
                            ArmyNum = soliderNum
                        });
                    }
                }
            }
        }
        #region Launch()内的方法
        /// <summary>
        /// 加载场景成功的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadSceneSuccess(object sender, GameFramework.Event.GameEventArgs e)
        {
            LoadSceneSuccessEventArgs ne = (LoadSceneSuccessEventArgs)e;
            // Load events whose user data is not this instance belong to other loads and are
            // ignored.
            if (ne.UserData != this)
            {
                return;
            }
            // The main camera's origin is captured before anything moves it, because ResetCamera
            // restores these values.
            _currentCamera = GameObject.Find("Main Camera").transform;
            _originPosition = _currentCamera.localPosition;
            _originRot = _currentCamera.localRotation;
            _originFOV = _currentCamera.GetComponent<Camera>().fieldOfView;
            _levelRoot = GameObject.FindGameObjectWithTag("LevelRoot").transform;
            // 所有阵营的颜色,AI装饰
            InitCampColorAndLook();
            // 初始化城市
            InitCities();
            //根据配置表，显示上一关城市
            ShowCityLast();
            // Reports progress 0.99 to the loading UI once the level has been built.
            GameEntry.Event.Fire(this, LoadingUiEventArgs.Create(0.99f, false));
        }
        /// <summary>
        /// 加载场景失败的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadSceneFailure(object sender, GameFramework.Event.GameEventArgs e)
        {
            LoadSceneFailureEventArgs ne = (LoadSceneFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }
        }
        /// <summary>
        /// 加载场景进度更新的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadSceneUpdate(object sender, GameFramework.Event.GameEventArgs e)
        {
            LoadSceneUpdateEventArgs ne = (LoadSceneUpdateEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }
            // Forwards the scene loader's progress to the loading UI.
            GameEntry.Event.Fire(this, LoadingUiEventArgs.Create(ne.Progress, false));
        }
        /// <summary>
        /// 加载依赖资源事件的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadSceneDependencyAsset(object sender, GameFramework.Event.GameEventArgs e)
        {
            LoadSceneDependencyAssetEventArgs ne = (LoadSceneDependencyAssetEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }
        }

        /// <summary>
        /// 主动修改部分装饰后，处理模型刷新
        /// </summary>
        private void ResetSelfCityData()
        {
            //不再处理之前的逻辑，直接修复城市的兵数，颜色
            var tbTable = GameEntry.DataTable.GetDataTable<TBUpgrade>();
            // Settings are reread so that changed values apply. Only camp-0 cities change: ArmyNum
            // takes Slot1Value of the ArmyCounts upgrade row, and Increase takes Slot2Value of the
            // ArmyAddSpeed row divided by 1000, e.g. 1500 gives 1.5.
            IncreaseId = GameEntry.Setting.GetInt("Player.ArmyAddSpeed");
            AmryNumId = GameEntry.Setting.GetInt("Player.ArmyCounts");
            PlayerColorId = int.Parse(GameEntry.Setting.GetString("Player.ArmyColor"));
            foreach (var item in cities)
            {
                var cityData = item.Value.GetCityData();
                if(cityData.CampId == 0)
                {
                    cityData.ArmyNum = tbTable.GetDataRow(AmryNumId).Slot1Value;
                    cityData.Increase = tbTable.GetDataRow(IncreaseId).Slot2Value / 1000.0f;
                    
                }
            }
        }
        /// <summary>
        /// 战斗开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBattleStart(object sender, GameFramework.Event.GameEventArgs e)
        {
            // BS_START keeps Update idle until the camera tween completes.
            _status = BattleStatus.BS_START;
            //初始化色相
            if (_campColorDict.Count <= 0)
            {
                // Maps emptied by CleanUp or by a lost battle are refilled; filled maps are kept,
                // so Add cannot hit a duplicate key.
                InitCampColors();
            }
            if(_campCityLookDict.Count <= 0)
            {
                InitCampLooks();
            }
            if (_campSoldierLookDict.Count <= 0)
            {
                InitSoliderLook();
            }
            // startTime is the reference for the play time that OpenMainUI reports.
            startTime = Time.realtimeSinceStartup;
            Debug.Log("startTime+"+ startTime);
            ResetSelfCityData();
            //摄像机
            var dr = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(CurrentStageId);
            // The level row names a scene camera. The main camera jumps to that camera's local
            // position and rotation, and its field of view tweens to match over two seconds.
            _targetCamera = GameObject.Find(dr.Camera).transform;
            var currentCam = _currentCamera.gameObject.GetComponent<Camera>();
            var targetCam = _targetCamera.gameObject.GetComponent<Camera>();
            _currentCamera.localPosition = _targetCamera.localPosition;
            _currentCamera.localRotation = _targetCamera.localRotation;
            currentCam.DOFieldOfView(targetCam.fieldOfView, 2).OnComplete(() =>
            {
                // The running state, city spawning, AI agents and the fight UI start only when
                // that tween finishes.
                _status = BattleStatus.BS_RUNING;
                StartSpawn();     // 城市开始生成士兵
                StartAI();        // AI开始工作
                GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UIFight"), Constant.UIGroupNames.DefaultGroup, true);
            });
            // The count of games played is kept in settings, starting from 0.
            var gameCount = GameEntry.Setting.GetInt("Player.GameCount", 0);
            gameCount++;
            GameEntry.Setting.SetInt("Player.GameCount", gameCount);
            
            MelneTec.AdManager.Instance.SendEnterBattleEvent(CurrentStageId);
        }
        /// <summary>
        /// 开始战斗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFight(object sender, GameFramework.Event.GameEventArgs e)
        {
            StartFightEventArgs ne = (StartFightEventArgs)e;
            // Walks the armies sent from the same city. One already heading to the same target
            // that has not finished spawning makes this request a no-op, while armies heading to a
            // different target get IsSpawnOver set. Flags set before an early return stay set.
            foreach (var item in ArmiesList)
            {
                if (item.fromCityId == ne.FromCity)
                {
                    if (item.toCityId == ne.ToCity)
                    {
                        if (!item.IsSpawnOver)
                            return;
                    }else if (item.toCityId != ne.ToCity)
                    {
                        item.IsSpawnOver = true;
                    }
                }
            }
            Army expedition = new Army();
            // Army ids come from a static counter that only increases.
            expedition.Init(s_generateExpeditionId++, ne.FromCity, ne.ToCity, ne.CampId);

            ArmiesList.Add(expedition);
        }
        /// <summary>
        /// 显示城市成功后回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnShowEntities(object sender, GameFramework.Event.GameEventArgs e)
        {
            ShowEntitySuccessEventArgs ne = (ShowEntitySuccessEventArgs)e;
            // Only City entities are handled. Each is keyed by its CityId, so a repeated id
            // throws.
            if (ne.EntityLogicType != typeof(City)) return;
            City item = ne.Entity.Logic as City;
            cities.Add(item.GetCityData().CityId, item);
            // InitCities filled citiRoots with every city of the level, so equal counts mean all
            // requested cities have shown and the distances between them can be computed.
            if (cities.Count == citiRoots.Count)
            {
                foreach (var city in cities)
                {
                    city.Value.CalcAllCitiesDist();    // 计算所有城市之间的距离
                }
            }
        }
        /// <summary>
        /// 阵营更新后回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCampChanged(object sender, GameFramework.Event.GameEventArgs e)
        {
        }
        #endregion
        #region 图层刷新新需求
        /// <summary>
        /// 刷新上一关城市图层
        /// </summary>
        public void ShowCityLast()
        {

            // Runs only when previous-level city data was saved: a JSON list of OutlineCity
            // entries, each naming a plane object under the LevelRoot-tagged object.
            if (GameEntry.Setting.HasSetting("Player.CityData"))
            {
                string jsonstr = GameEntry.Setting.GetString("Player.CityData");
                List<OutlineCity> outlineCities = JsonConvert.DeserializeObject<List<OutlineCity>>(jsonstr);
                var table = GameEntry.DataTable.GetDataTable<TBPropColor>();
                Debug.Log("刷新城市1");
                for (int i = 0; i < outlineCities.Count; i++)
                {
                    var planeobj = GameObject.FindGameObjectWithTag("LevelRoot").transform.Find(outlineCities[i].cityplanename);
                    PlayerOccpy playerOccpy = new PlayerOccpy();
                    playerOccpy.obj = planeobj.gameObject;

                    GameObject plane = planeobj.transform.Find("Plane").gameObject;

                    MeshRenderer cityPlane = plane.GetComponent<MeshRenderer>();
                    // The colour is the PlaneColor of the player's current army colour row, not a
                    // colour stored in each entry.
                    string color = table.GetDataRow(int.Parse(GameEntry.Setting.GetString("Player.ArmyColor"))).PlaneColor;
                    playerOccpy.CampID = outlineCities[i].CampId;
                    PlayerOccpys.Add(playerOccpy);
                    int index = 0;
                    // index ends as the last material whose name contains Unoccupied, or 0 if no
                    // name does.
                    for (int j = 0; j < cityPlane.materials.Length; j++)
                    {
                        if (cityPlane.materials[j].name.Contains("Unoccupied"))
                        {
                            index = j;
                        }
                    }
                    Color newColor;
                    ColorUtility.TryParseHtmlString("#" + color, out newColor);
                    // A property block overrides _Color for that renderer's material slot only,
                    // without editing the material asset.
                    MaterialPropertyBlock properties = new MaterialPropertyBlock();
                    properties.GetColor("Unoccupied");
                    properties.SetColor(Shader.PropertyToID("_Color"), newColor);
                    cityPlane.SetPropertyBlock(properties, index);
                    

                }
            }
        }

        /// <summary>
        /// 刷新图层
        /// </summary>
        public void RefreshOcppyCity(int colorId)
        {
            // Repaints every remembered plane with the PlaneColor of colorId, using the same
            // Unoccupied slot search as ShowCityLast.
            string color = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(colorId).PlaneColor;
            Color newColor;
            ColorUtility.TryParseHtmlString("#" + color, out newColor);
            Debug.Log("刷新城市2");
            for (int i = 0; i < PlayerOccpys.Count; i++)
            {
                MeshRenderer cityPlane = PlayerOccpys[i].obj.transform.Find("Plane").GetComponent<MeshRenderer>();
                Debug.Log(i);
                int index = 0;
                for (int j = 0; j < cityPlane.materials.Length; j++)
                {
                    if (cityPlane.materials[j].name.Contains("Unoccupied"))
                    {
                        index = j;
                    }
                }
                
                MaterialPropertyBlock properties = new MaterialPropertyBlock();

                properties.SetColor(Shader.PropertyToID("_Color"), newColor);
                cityPlane.SetPropertyBlock(properties, index);
            }
        }
        #endregion
        /// <summary>
        /// SDK计时：战斗开始时间
        /// </summary>
        private float startTime;
        //SDK计时：战斗结束时间
        private float overTime;

        /// <summary>
        /// Reset to false by Start.
        /// </summary>
        public bool isChangeBgMusic = false;
    }
}
