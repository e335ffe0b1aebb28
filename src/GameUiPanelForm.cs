/*
 * Runs the main menu screen shown between levels. It shows gold and level, three upgrade buttons
 * that either spend gold or fall back to a rewarded ad, a piece bar toward the next shop unlock, a
 * shop marker, and previews of newly gained items. Player state lives in GameEntry.Setting, and
 * RefreshData copies it into private fields. OnInit starts four sprite loads, and OnUpdate waits
 * for all four before running RefreshData once per open; ReData then redraws the buttons. Every
 * upgrade path writes the new level and gold back to settings and calls ReData again, and OnClose
 * grants a shop item when the bar is full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine;
using MelneTec;
using DG.Tweening;


namespace PrivoNix
{
    /// <summary>
    /// The lifecycle hooks run in this order: OnInit once per instance to start the sprite loads,
    /// OnOpen on every show to reset widgets, OnUpdate every frame to poll, and OnClose to settle a
    /// full piece bar. The public GameObject and Text fields are scene references. The methods
    /// dereference them without checks, so each must be assigned.
    /// </summary>
    public class GameUiPanelForm : UGuiForm
    {
        //左上角，金币数量text
        public Text GoldText;
        //右上角，关卡数量text
        public Text CheckPointText;
        //升级士兵数量obj
        public GameObject StartCountObj;
        //升级士兵速度obj
        public GameObject GrowSpeedObj;
        //升级外圈金钱obj
        public GameObject OutLineGoldObj;
        //设置按钮obj
        public GameObject SetObj;
        //商店按钮
        public GameObject ShopObj;
        #region 进度条数据
        /// <summary>
        /// ReBar picks one of these three bar layouts by piece count: BarObj1 for 3 pieces, BarObj2
        /// for 4, and BarObj3 for any other count. The chosen layout must have children named Bar1
        /// up to BarN for that count.
        /// </summary>
        public GameObject BarObj1;
        public GameObject BarObj2;
        public GameObject BarObj3;
        #endregion 

        //升级士兵数量视频按钮
        public GameObject VideoObjCount;
        //升级士兵速度视频按钮
        public GameObject VideoObjSpeed;
        //升级外圈金钱视频按钮
        public GameObject VideoObjOutLine;

        //升级士兵数量金钱按钮
        public GameObject GlodObjCount;
        //升级士兵速度金钱按钮
        public GameObject GlodObjSpeed;
        //升级外圈金钱金钱按钮
        public GameObject GlodObjOutline;

        //按钮旋转速度
        public float Angle;

        //按钮旋转时间
        public float RotateTime;

        //按钮计时器
        public float time;
        #region 私有变量
        //玩家金钱数量
        private int PlayerGold;
        //玩家关卡数
        private int PlayerLevel;
        //士兵数量
        private int PlayerCount;
        //士兵速度
        private int PlayerSpeed;
        //士兵外圈
        private int PlayerOutline;
        //玩家碎片
        private int PlayerPices;

        //每副本奖励份数
        private int PiecesPerSection;
        //城墙士兵等级上限
        private int UpGradeCount;
        //碎片集合
        private List<Image> AddRewark;
        //播放填充动画的碎片
        private Image FillingPiece;
        
        /// <summary>
        /// A new instance starts with this false. OnUpdate clears it just before calling
        /// RefreshData, so the refresh is not repeated on later frames of the same open.
        /// </summary>
        private bool RefreshPending;
        //图片加载回调函数
        private GameFramework.Resource.LoadAssetCallbacks _loadAssetCallbacks;
        //加载的图片
        private Sprite tempSprite;


        /// <summary>
        /// These hold the normal sprites for the three upgrade buttons, and graySprite holds the
        /// disabled look. OnLoadSuccess sets each one from its own asset. ReData assigns them to
        /// the button images, which is why RefreshData is held back until all four are non-null.
        /// </summary>
        private Sprite countSprie;
        private Sprite speedSprite;
        private Sprite outlineSprite;
        private Sprite graySprite;

        //是否有可以购买的
        private bool IsShop;

        private bool offlineChecked;
        #endregion

        /// <summary>
        /// This is the template for item previews. GiftEff2 clones it for each newly gained item,
        /// and the template itself is only read, never changed.
        /// </summary>
        public GameObject GiftImg;
        /// <summary>
        /// This holds only the most recent clone made by GiftEff2. When several items are previewed
        /// in one open, OnClose hides and REmoveImg fades only the last one. It stays null until
        /// the first preview is made.
        /// </summary>
        private GameObject GiftKL;

        #region 测试功能
        /// <summary>
        /// OnOpen hides these on every show. tiaoGuan and gaiJinBi each carry an InputField child,
        /// which TestTiaoGuan and TestXiuGaiJinBi parse.
        /// </summary>
        public GameObject shanDang;
        public GameObject tiaoGuan;
        public GameObject gaiJinBi;
        #endregion

        /// <summary>
        /// One callback pair serves all four loads, so OnLoadSuccess tells them apart by asset
        /// name. The loads complete asynchronously and can finish in any order, which is why
        /// OnUpdate checks all four sprite fields rather than relying on call order.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            offlineChecked = false;
            _loadAssetCallbacks = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccess, OnLoadFailed);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("GameUiPanel/ksdwdb"), _loadAssetCallbacks);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("GameUiPanel/speed"), _loadAssetCallbacks);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("GameUiPanel/lxsydiban"), _loadAssetCallbacks);
            GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas("GameUiPanel/zhihui"), _loadAssetCallbacks);
        }

        /// <summary>
        /// This is the shared success callback for the four sprite loads. In editor resource mode
        /// the asset arrives as a Texture2D, so a sprite covering the whole texture with a centred
        /// pivot is built from it. Otherwise the asset is cast directly to Sprite. The result
        /// passes through the tempSprite field and is stored in the one sprite field whose path
        /// matches; a name that matches none of the four paths changes no sprite field.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            if (GameEntry.Base.EditorResourceMode)
            {
                Texture2D texture = (Texture2D)asset;
                tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                tempSprite = (Sprite)asset;
            }
            
            // These full paths must equal the names the loader reports for the four requests made
            // in OnInit. If a path changes in one place but not the other, that sprite stays null
            // and RefreshData never runs.
            if (assetName == "Assets/GameAssets/UI/Atlas/GameUiPanel/ksdwdb.png")
            {
                countSprie = tempSprite;
            }
            else if (assetName == "Assets/GameAssets/UI/Atlas/GameUiPanel/speed.png")
            {
                speedSprite = tempSprite;
            }
            else if (assetName == "Assets/GameAssets/UI/Atlas/GameUiPanel/lxsydiban.png")
            {
                outlineSprite = tempSprite;
            }
            else if (assetName == "Assets/GameAssets/UI/Atlas/GameUiPanel/zhihui.png")
            {
                graySprite = tempSprite;
            }
        }

        /// <summary>
        /// This only logs. The sprite field for the failed asset stays null, so the condition in
        /// OnUpdate never passes and RefreshData does not run for this instance.
        /// </summary>
        private void OnLoadFailed(string assetName, GameFramework.Resource.LoadResourceStatus status, string errorMessage, object userData)
        {
            Debug.Log("加载失败+" + assetName);
        }

        /// <summary>
        /// Resets the screen for each show in this order: position, hidden gold and video badges,
        /// hidden test tools, the offline check, an optional background music restart, item
        /// previews, and finally a loading event. The badges stay hidden until ReData runs from
        /// OnUpdate, and that in turn waits on the sprites.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(1f);
            // Zeroing the anchored position puts the panel back at its anchor each time it opens.
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            // RefreshPending re-arms the one-time RefreshData in OnUpdate for this open.
            RefreshPending = true;
            // All six badges start hidden. Every path through ReData later sets both badges of
            // each slot, one on and one off.
            VideoObjCount.SetActive(false);
            VideoObjSpeed.SetActive(false);
            VideoObjOutLine.SetActive(false);
            GlodObjCount.SetActive(false);
            GlodObjSpeed.SetActive(false);
            GlodObjOutline.SetActive(false);
            // Angle and RotateTime are reset to these values on every open, replacing whatever was
            // set in the Inspector.
            Angle = 30.0f;
            RotateTime = 0.3f;
            shanDang.SetActive(false);
            tiaoGuan.SetActive(false);
            gaiJinBi.SetActive(false);
            // offlineChecked is set false only in OnInit, so this check runs once per panel instance.
            // Later reopens skip both branches' side effects, apart from setting offlineChecked again.
            if (GameEntry.Setting.HasSetting("Player.Outline") && offlineChecked == false)
            {
                // The saved value is parsed as an integer and compared with the stamp built below,
                // so it must hold digits only or int.Parse throws.
                string OutlineTime = GameEntry.Setting.GetString("Player.Outline");
                Debug.Log("OutlineTime+" + OutlineTime);
                string month = System.DateTime.Now.Month.ToString();
                string day = System.DateTime.Now.Day.ToString();
                string hour = System.DateTime.Now.Hour.ToString();
                string minute = System.DateTime.Now.Minute.ToString();
                // Each field is padded to two digits so the concatenation keeps a fixed MMddHHmm
                // layout. Example: 5 March at 9:07 gives 03, 05, 09 and 07, so the stamp is
                // 03050907, which parses as 3050907. Without padding it would read 3597, and the
                // fields could not be told apart.
                if (int.Parse(month) < 10)
                {
                    month = "0" + month;
                }
                if (int.Parse(day) < 10)
                {
                    day = "0" + day;
                }
                if (int.Parse(hour) < 10)
                {
                    hour = "0" + hour;
                }
                if (int.Parse(minute) < 10)
                {
                    minute = "0" + minute;
                }
                // Dividing a parsed stamp by 10000 drops HHmm and leaves MMdd, which the date
                // comparison in the condition below relies on. Example: 3050907 / 10000 = 305.
                string nowStamp = month + day + hour + minute;
                Debug.Log("time" + nowStamp);
                // The difference is taken on the packed MMddHHmm digits, not in minutes. Within
                // one hour the numbers match minutes: 1158 to 1203 on the same day gives 45.
                // Across an hour boundary they do not: 11:58 to 12:04 gives 1204 - 1158 = 46, not
                // 6. Any result above 5 opens OutlinePanel, and so does a stamp dated later in the
                // year than today, which was written last year.
                if (int.Parse(nowStamp) - int.Parse(OutlineTime) > 5 || int.Parse(nowStamp) / 10000 < int.Parse(OutlineTime) / 10000)
                {
                    GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("OutlinePanel"), Constant.UIGroupNames.TipGroup, false);
                }
                offlineChecked = true;
            }
            else
            {
                // This branch runs both when no stamp exists and on every later open, because
                // offlineChecked is already true then. So a stamp saved after the first open is
                // deleted on the next open of this instance before it can be compared.
                offlineChecked = true;
                GameEntry.Setting.RemoveSetting("Player.Outline");
                Debug.Log("No");
            }
            // The current procedure must be ProcedureMain, or the cast throws
            // InvalidCastException. isChangeBgMusic works as a one-shot request: it is cleared
            // before the restart, so later opens leave the music alone.
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            if (game.isChangeBgMusic == true)
            {
                game.isChangeBgMusic = false;
                // Loaded sounds fade out over 0.5 seconds, and StartBgMusic waits the same 0.5
                // seconds before starting its track. It is started by name so that StartGame can
                // stop it with the string overload of StopCoroutine.
                GameEntry.Sound.StopAllLoadedSounds(0.5f);
                StartCoroutine("StartBgMusic");
            }
            // Previews run on every open, but each gained item is shown once, because GiftEff1
            // clears its IsGet flag and saves the list.
            GiftEff1();
            GameEntry.Event.Fire(this, LoadingUiEventArgs.Create( -1,true));
        }

        /// <summary>
        /// Player.Music is read after the wait, so turning music off during the delay stops the
        /// track from starting. Row 5 of TBAudio names the track, which loops in the Scene sound
        /// group with a one-second fade-in. StopAllCoroutines in OnClose and StopCoroutine in
        /// StartGame both cancel the coroutine while it is still waiting.
        /// </summary>
        private IEnumerator StartBgMusic()
        {
            yield return new WaitForSeconds(0.5f);
            if(GameEntry.Setting.GetBool("Player.Music") == true)
            {
                GameFramework.Sound.PlaySoundParams playSoundParams = GameFramework.Sound.PlaySoundParams.Create();
                playSoundParams.Loop = true;
                playSoundParams.FadeInSeconds = 1f;
                string bgMusic = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(5).AudioName);
                GameEntry.Sound.PlaySound(bgMusic, "Scene", playSoundParams);
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            
            base.OnClose(isShutdown, userData);
            // Stopping coroutines and dropping the bar references means ImageAdd has nothing to
            // animate once the form is closed. RefreshData builds a new AddRewark on the next
            // refresh.
            StopAllCoroutines();
            AddRewark = null;
            FillingPiece = null;
            // This only runs when the piece count reached the size of a section (none past the last
            // unlock level, where PiecesPerSection is not set). Pieces go back to 0 and the last shop item
            // whose LevelUnlock is at or below PlayerLevel is added as not yet unlocked.
            if (PiecesPerSection > 0 && PlayerPices == PiecesPerSection)
            {
                PlayerPices = 0;
                GameEntry.Setting.SetInt("Player.Pieces", PlayerPices);
                // The scan has no break, so a later qualifying row overwrites an earlier one. With
                // unlocks 1, 4 and 8 and PlayerLevel 8, the row with unlock 8 is used. If no row
                // qualifies, itemType stays 0 and nothing is added.
                var dataTables = GameEntry.DataTable.GetDataTable<TBShop>();
                int itemType =0;
                string lockName = "";
                var dataRows = dataTables.GetAllDataRows();
                for (int i = 0; i < dataRows.Length; i++)
                {
                    if(dataRows[i].LevelUnlock <= PlayerLevel)
                    {
                        itemType = dataRows[i].ItemType;
                        lockName = dataRows[i].Prefab;
                    }
                }
                // ItemType decides which stored JSON list receives the new entry: 1 for
                // Player.Bulidings, 2 for Player.Armys, 3 for Player.ArmyColors. The list is
                // deserialized, extended and written back whole, so the setting must already hold
                // a JSON array for Add to work.
                if(itemType == 1)
                {
                    List<PlayerBuildings> playerBuildings = JsonConvert.DeserializeObject<List<PlayerBuildings>>(GameEntry.Setting.GetString("Player.Bulidings"));
                    PlayerBuildings pb = new PlayerBuildings();
                    pb.Name = lockName;
                    pb.IsGet = false;
                    pb.IsUnlock = false;
                    playerBuildings.Add(pb);
                    string playerBuildingsJson = JsonConvert.SerializeObject(playerBuildings);
                    GameEntry.Setting.SetString("Player.Bulidings", playerBuildingsJson);
                }
                else if(itemType == 2)
                {
                    List<PlayerArmys> playerArmys = JsonConvert.DeserializeObject<List<PlayerArmys>>(GameEntry.Setting.GetString("Player.Armys"));
                    PlayerArmys pb = new PlayerArmys();
                    pb.Name = lockName;
                    pb.IsGet = false;
                    pb.IsUnlock = false;
                    playerArmys.Add(pb);
                    string playeArmysJson = JsonConvert.SerializeObject(playerArmys);
                    GameEntry.Setting.SetString("Player.Armys", playeArmysJson);
                }
                else if(itemType == 3)
                {
                    List<PlayerArmyColors> playerArmyColors = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(GameEntry.Setting.GetString("Player.ArmyColors"));
                    PlayerArmyColors pb = new PlayerArmyColors();
                    pb.Name = lockName;
                    pb.IsGet = false;
                    pb.IsUnlock = false;
                    playerArmyColors.Add(pb);
                    string playerArmyColorsJson = JsonConvert.SerializeObject(playerArmyColors);
                    GameEntry.Setting.SetString("Player.ArmyColors", playerArmyColorsJson);
                }
            }
            // This hides only the latest preview clone. The clone stays a child of ShopObj and is
            // not destroyed.
            if (GiftKL != null)
            {
                GiftKL.SetActive(false);
            }

        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // The four sprites load asynchronously from OnInit. RefreshData waits until all of
            // them are present so that ReData never assigns a null sprite. OnOpen sets RefreshPending back
            // to true, so this runs exactly once per open once loading is done.
            if (graySprite != null && countSprie != null && speedSprite != null && outlineSprite != null && RefreshPending == true)
            {
                RefreshPending = false;
                RefreshData();
            }
            // ImageAdd runs every frame but does nothing unless ReBar set FillingPiece.
            ImageAdd();
            // Gold is reread from settings every frame. Changes written by any path, including the
            // ad callbacks and the test tools, therefore appear on the next frame.
            PlayerGold = GameEntry.Setting.GetInt("Player.Gold");
            GoldText.text = PlayerGold.ToString();
        }

        /// <summary>
        /// Only sets Visible back to true. No data is reloaded, so the screen keeps whatever the
        /// last RefreshData or ReData drew.
        /// </summary>
        protected override void OnResume()
        {
            Visible = true;
        }

        public void InitData()
        {
        }
       
        /// <summary>
        /// 刷新玩家数据
        /// </summary>
        public void RefreshData()
        {

            // Reloads all player values, rebuilds the piece bar, redraws the upgrade buttons and
            // sets the shop marker. OnUpdate calls it once per open. It begins by resetting the
            // shop button's rotation to identity.
            Quaternion targetQuaternion = Quaternion.Euler(new Vector3(0, 0, 0));
            ShopObj.GetComponent<RectTransform>().rotation = targetQuaternion;

            // The six settings are the source of truth. These fields are working copies that the
            // upgrade methods change and write back.
            PlayerGold = GameEntry.Setting.GetInt("Player.Gold");
            PlayerLevel = GameEntry.Setting.GetInt("Player.Level");
            PlayerCount = GameEntry.Setting.GetInt("Player.ArmyCounts");
            PlayerSpeed = GameEntry.Setting.GetInt("Player.ArmyAddSpeed");
            PlayerOutline = GameEntry.Setting.GetInt("Player.OutlineGold");
            PlayerPices = GameEntry.Setting.GetInt("Player.Pieces");

            GoldText.text = PlayerGold.ToString();
            CheckPointText.text = PlayerLevel.ToString();
            #region 播放奖励进度条
            //播放奖励进度条
            AddRewark = new List<Image>();
            // AddRewark has just been replaced, so ReBar's indices start at 0 for this section.
            // IsShop is recomputed from the three stored lists further down.
            IsShop = false;

            int SectionEnd = 0;
            int SectionStart = 0;
            var ShopDataTables = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
            var UpDataTables = GameEntry.DataTable.GetDataTable<TBUpgrade>().GetAllDataRows();
            // The TBUpgrade row count is the top level for every slot. UpCount, UpSpeed and
            // UpOutLine compare against it, and ReData uses the same count as dataLen.
            UpGradeCount = UpDataTables.Length;
            // Once the player is past the last shop unlock level, no section exists, so all bars
            // are hidden. PiecesPerSection and ReBar are then left untouched.
            if (PlayerLevel > ShopDataTables[ShopDataTables.Length - 1].LevelUnlock)
            {
                BarObj1.SetActive(false);
                BarObj2.SetActive(false);
                BarObj3.SetActive(false);
            }
            else
            {
                // The loop starts at 1 because each step reads row i - 1 as the lower bound of the
                // section. Shop rows must be sorted by LevelUnlock. Example with unlocks 1, 4, 8
                // and PlayerLevel 5: the section is 4..8 and PiecesPerSection becomes 4.
                for (int i = 1; i <= ShopDataTables.Length; i++)
                {
                    // Level 1 uses a strict comparison. With unlocks 1, 4 and 8 it skips the row
                    // whose unlock equals 1 and takes section 1..4. Other levels stop at the first
                    // unlock at or above the level, so PlayerLevel 4 also gets 1..4 and
                    // PlayerLevel 8 gets 4..8.
                    if (PlayerLevel == 1)
                    {
                        if (ShopDataTables[i].LevelUnlock > PlayerLevel)
                        {
                            SectionEnd = ShopDataTables[i].LevelUnlock;
                            SectionStart = ShopDataTables[i - 1].LevelUnlock;
                            break;
                        }
                    }
                    else if (ShopDataTables[i].LevelUnlock >= PlayerLevel)
                    {
                        SectionEnd = ShopDataTables[i].LevelUnlock;
                        SectionStart = ShopDataTables[i - 1].LevelUnlock;
                        break;
                    }
                }

                // PiecesPerSection is the number of pieces needed in this section, i.e. the span of levels
                // between two unlocks. With unlocks 4 and 8 it is 4, which selects BarObj2 in
                // ReBar.
                PiecesPerSection = SectionEnd - SectionStart;
                // Besides showing the bar, ReBar sets FillingPiece, which ImageAdd in OnUpdate
                // then animates.
                ReBar(PiecesPerSection);
                // A full set of pieces closes this panel at once and opens BoxGetPanel. OnClose
                // then resets the pieces and grants the item, because PlayerPices still equals
                // PiecesPerSection.
                if(PlayerPices == PiecesPerSection)
                {
                    Close(true, false);
                    StopAllCoroutines();
                    GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("BoxGetPanel"), Constant.UIGroupNames.DefaultGroup, true);
                }
            }
            #endregion 

            // The buttons are redrawn from the fields just loaded. This needs the four sprites,
            // which OnUpdate guarantees before calling RefreshData.
            ReData();
            // The shop marker shows if any stored building, army or army colour entry has IsUnlock
            // false. The lists are checked in that order, and a list is only read if the earlier
            // ones had no match. Empty lists leave IsShop false.
            List<PlayerBuildings> playerBuildings = JsonConvert.DeserializeObject<List<PlayerBuildings>>(GameEntry.Setting.GetString("Player.Bulidings"));
            for(int i = 0; i < playerBuildings.Count; i++)
            {
                if (playerBuildings[i].IsUnlock == false)
                {
                    IsShop = true;
                    break;
                }
            }
            if (IsShop == false)
            {
                List<PlayerArmys> playerArmys = JsonConvert.DeserializeObject<List<PlayerArmys>>(GameEntry.Setting.GetString("Player.Armys"));
                for (int i = 0; i < playerArmys.Count; i++)
                {
                    if (playerArmys[i].IsUnlock == false)
                    {
                        IsShop = true;
                        break;
                    }
                }
                if (IsShop == false)
                {
                    List<PlayerArmyColors> playerArmyColors = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(GameEntry.Setting.GetString("Player.ArmyColors"));
                    for (int i = 0; i < playerArmyColors.Count; i++)
                    {
                        if (playerArmyColors[i].IsUnlock == false)
                        {
                            IsShop = true;
                            break;
                        }
                    }
                }
            }

            // The shop button's child named Image serves as the marker.
            if(IsShop == true)
            {
                ShopObj.transform.Find("Image").gameObject.SetActive(true);
            }
            else
            {
                ShopObj.transform.Find("Image").gameObject.SetActive(false);
            }
        }
        #region 按钮回调函数
        /// <summary>
        /// 设置声音回调函数
        /// </summary>
        public void SetSound()
        {
            // Plays TBAudio row 1 only when sound effects are on, then replaces this form with
            // SetPanel.
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(a.AudioName);
            }
            Close(true, false);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("SetPanel"), Constant.UIGroupNames.DefaultGroup, true);
        }
        /// <summary>
        /// 获得碎片回调函数
        /// </summary>
        public void GetGift()
        {
            // Opens BoxGetPanel directly. OnClose still runs its full-bar check, so pieces are
            // reset and an item granted only when PlayerPices equals PiecesPerSection.
            Close(true, false);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("BoxGetPanel"), Constant.UIGroupNames.DefaultGroup, true);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(1);
                PlayUISound(a.AudioName);
            }
        }
        /// <summary>
        /// 商店回调函数
        /// </summary>
        public void OpenShop()
        {
            // Replaces this form with ShopPanel and plays TBAudio row 11 when sound effects are
            // on.
            Close(true, false);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("ShopPanel"), Constant.UIGroupNames.DefaultGroup, true);
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(11);
                PlayUISound(a.AudioName);
            }
        }
        /// <summary>
        ///开始游戏回调函数
        /// </summary>
        public void StartGame()
        {
            // Stopping by name works because OnOpen started the coroutine by name, so a pending
            // StartBgMusic does not start its track. GoPanel then opens in the tip group.
            StopCoroutine("StartBgMusic");
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(10);
                PlayUISound(a.AudioName);
            }
            Close(true, false);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GoPanel"), Constant.UIGroupNames.TipGroup, true);
        }
        /// <summary>
        /// 城墙士兵数升级回调函数
        /// </summary>
        public void UpCount()
        {
            // A tap at the top level does nothing. Otherwise the button animation restarts, the
            // next level's TBUpgrade row supplies the price, and the player either pays in gold or
            // is offered a rewarded ad. Example: PlayerCount 2, Slot1Cost of row 3 is 50,
            // PlayerGold 80; gold becomes 30, level 3 and the new gold are saved, and ReData
            // redraws all three buttons.
            if(PlayerCount == UpGradeCount)
            {
                return;
            }
            // Calling Update(0) and then Play at normalized time 0 restarts But_Anima from its
            // first frame, even if it is already playing.
            StartCountObj.GetComponent<Animator>().Update(0.0f);
            StartCountObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
            var dataRow = GameEntry.DataTable.GetDataTable<TBUpgrade>().GetDataRow(PlayerCount + 1);
            if (PlayerGold >= dataRow.Slot1Cost)
            {

                // The field, the text and both settings are updated together, so the next ReData
                // and OnUpdate's gold reread agree.
                PlayerGold -= dataRow.Slot1Cost;
                GoldText.text = PlayerGold.ToString();
                // The level-up event carries the old and new level, so it is sent before the field
                // is incremented.
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerCount, PlayerCount + 1, 1);
                PlayerCount += 1;
                GameEntry.Setting.SetInt("Player.ArmyCounts", PlayerCount);
                GameEntry.Setting.SetInt("Player.Gold", PlayerGold);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);//升级播放声音
                    PlayUISound(a.AudioName);
                }
            }
            else
            {
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);//金币不足播放声音
                    PlayUISound(a.AudioName);
                }
                // No gold is taken on this path. The ad's result string goes unchanged to
                // UPCountVideo.
                AdManager.Instance.ShowRewardedAd("10001", ADType.Attribute_LevelUp, (s) =>
                {
                    UPCountVideo(s);
                });
            }
            
        }
        /// <summary>
        /// 视频播放回调函数
        /// </summary>
        /// <param name="result"></param>
        public void UPCountVideo(string result)
        {
            // The result must parse as an integer, or int.Parse throws. Result 2 grants one level,
            // result 0 only reports an unchanged level, and any other value, such as 1, grants
            // nothing and sends no level event. The ad report is sent in every case. Result 1
            // gives isFetchOk 1 and isPlayOk 0, result 2 gives 1 and 1, and result 0 gives 0 and
            // 0.
            int ret = int.Parse(result);
            if(ret==2)
            {
                StartCountObj.GetComponent<Animator>().Update(0.0f);
                StartCountObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerCount, PlayerCount + 1, 0);
                // Only the level setting is written. Gold is untouched because the ad paid for
                // this level.
                PlayerCount += 1;
                GameEntry.Setting.SetInt("Player.ArmyCounts", PlayerCount);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);//升级播放声音
                    PlayUISound(a.AudioName);
                }
            }
            else if (ret == 0)
            {
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 0, PlayerCount, PlayerCount, 0);
            }
             //ShowAdData
             var rewardAdData = new MelneTec.RewardAdParam
             {
                 adPoint = 20002, sceneId = 10001, videoId = 1, isFetchOk = (ret > 0) ? 1 : 0, isPlayOk = ret == 2 ? 1 : 0
             };
             MelneTec.AdManager.Instance.SendShowRewardAdEvent(rewardAdData);
        }

        /// <summary>
        /// 城墙士兵速度升级回调函数
        /// </summary>
        public void UpSpeed()
        {
            // Same flow as UpCount, but for the speed slot. The price is Slot2Cost of the next
            // level's row, and the level is saved in Player.ArmyAddSpeed.
            if (PlayerSpeed >= UpGradeCount)
            {
                return;
            }
            GrowSpeedObj.GetComponent<Animator>().Update(0.0f);
            GrowSpeedObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
            var dataRow = GameEntry.DataTable.GetDataTable<TBUpgrade>().GetDataRow(PlayerSpeed + 1);
            // Example: PlayerSpeed 3, Slot2Cost of row 4 is 120, PlayerGold 100. The shortage
            // sound plays and the rewarded ad is offered instead, with gold left at 100.
            if (PlayerGold >= dataRow.Slot2Cost)
            {
                PlayerGold -= dataRow.Slot2Cost;
                GoldText.text = PlayerGold.ToString();
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerSpeed, PlayerSpeed + 1, 1);
                PlayerSpeed += 1;
                GameEntry.Setting.SetInt("Player.ArmyAddSpeed", PlayerSpeed);
                GameEntry.Setting.SetInt("Player.Gold", PlayerGold);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);
                    PlayUISound(a.AudioName);
                }
            }
            else
            {
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);
                    PlayUISound(a.AudioName);
                }
                AdManager.Instance.ShowRewardedAd("10001", ADType.Attribute_LevelUp, (s) =>
                {
                    UpSpeedVideo(s);
                });
            }
            
        }
        /// <summary>
        /// 视频播放
        /// </summary>
        /// <param name="result"></param>
        public void UpSpeedVideo(string result)
        {
            // Handles the result the same way as UPCountVideo, but for the speed level. Result 2
            // adds one level to Player.ArmyAddSpeed, result 0 reports no change, and the ad report
            // is always sent.
            int ret = int.Parse(result);
            if (ret == 2)
            {
                GrowSpeedObj.GetComponent<Animator>().Update(0.0f);
                GrowSpeedObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerSpeed, PlayerSpeed + 1, 0);
                PlayerSpeed += 1;
                GameEntry.Setting.SetInt("Player.ArmyAddSpeed", PlayerSpeed);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);
                    PlayUISound(a.AudioName);
                }
            }
            else if (ret == 0)
            {
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 0, PlayerSpeed, PlayerSpeed, 0);
            }
            //ShowAdData
            var rewardAdData = new MelneTec.RewardAdParam
            {
                adPoint = 20002, sceneId = 10001, videoId = 1, isFetchOk = (ret > 0) ? 1 : 0, isPlayOk = ret == 2 ? 1 : 0
            };
            MelneTec.AdManager.Instance.SendShowRewardAdEvent(rewardAdData);
        }
        /// <summary>
        /// 城墙士兵外圈金钱升级回调函数
        /// </summary>
        public void UpOutLine()
        {
            // Outline slot version of the same flow. Slot3Cost of the next level's row is the
            // price, and Player.OutlineGold stores the level. Example: PlayerOutline 4, row 5's
            // Slot3Cost 200, PlayerGold 150 plays the shortage sound and offers the ad.
            if (PlayerOutline == UpGradeCount)
            {
                return;
            }
            OutLineGoldObj.GetComponent<Animator>().Update(0.0f);
            OutLineGoldObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
            var dataRow = GameEntry.DataTable.GetDataTable<TBUpgrade>().GetDataRow(PlayerOutline + 1);
            if (PlayerGold >= dataRow.Slot3Cost)
            {
                PlayerGold -= dataRow.Slot3Cost;
                GoldText.text = PlayerGold.ToString();
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerOutline, PlayerOutline + 1, 1);
                PlayerOutline += 1;
                GameEntry.Setting.SetInt("Player.OutlineGold", PlayerOutline);
                GameEntry.Setting.SetInt("Player.Gold", PlayerGold);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);
                    PlayUISound(a.AudioName);
                }
            }
            else
            {
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);
                    PlayUISound(a.AudioName);
                }
                AdManager.Instance.ShowRewardedAd("10001", ADType.Attribute_LevelUp, (s) =>
                {
                    UpOUtlineVideo(s);
                });
            }
            
        }
        /// <summary>
        /// 视频播放
        /// </summary>
        /// <param name="result"></param>
        public void UpOUtlineVideo(string result)
        {
            // The level-up event is sent before the animation restarts, but the outcome matches
            // the other two handlers: result 2 adds one level to Player.OutlineGold without
            // touching gold.
            int ret = int.Parse(result);
            if (ret == 2)
            {
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 1, PlayerOutline, PlayerOutline + 1, 0);
                OutLineGoldObj.GetComponent<Animator>().Update(0.0f);
                OutLineGoldObj.GetComponent<Animator>().Play("But_Anima", 0, 0);
                PlayerOutline += 1;
                GameEntry.Setting.SetInt("Player.OutlineGold", PlayerOutline);
                ReData();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio a = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(3);
                    PlayUISound(a.AudioName);
                }
            }
            else if (ret == 0)
            {
                MelneTec.AdManager.Instance.SendLevelUpEvent(1, 0, PlayerOutline, PlayerOutline, 0);
            }
            //ShowAdData
            var rewardAdData = new MelneTec.RewardAdParam
            {
                adPoint = 20002, sceneId = 10001, videoId = 1, isFetchOk = (ret > 0) ? 1 : 0, isPlayOk = ret == 2 ? 1 : 0
            };
            MelneTec.AdManager.Instance.SendShowRewardAdEvent(rewardAdData);


        }

        /// <summary>
        /// 进度条
        /// </summary>
        public void ReBar(int pieceCount)
        {
            // Shows the bar layout for this section and collects its first pieceCount children
            // into AddRewark in order, each hidden to start. Example: pieceCount 5 matches neither
            // 3 nor 4, so BarObj3 is shown and Bar1 to Bar5 are looked up in it. A missing BarN
            // child makes Find return null, and the GetComponent call on it then throws.
            GameObject bar = null;
            if(pieceCount == 3)
            {
                BarObj1.SetActive(true);
                BarObj2.SetActive(false);
                BarObj3.SetActive(false);
                bar = BarObj1;
            }
            else if(pieceCount == 4)
            {
                BarObj1.SetActive(false);
                BarObj2.SetActive(true);
                BarObj3.SetActive(false);
                bar = BarObj2;
            }
            else
            {
                BarObj1.SetActive(false);
                BarObj2.SetActive(false);
                BarObj3.SetActive(true);
                bar = BarObj3;
            }

            for (int i = 0; i < pieceCount; i++)
            {
                string name = "Bar" + (i + 1).ToString();
                Image piece = bar.transform.Find(name).GetComponent<Image>();
                piece.gameObject.SetActive(false);
                AddRewark.Add(piece);
            }
            // Earlier pieces are shown full and the newest one starts empty so that ImageAdd can
            // animate it. Example with PlayerPices 3: Bar1 and Bar2 are full, and Bar3 fills from
            // 0. PlayerPices must not exceed pieceCount; if it is 0, no bar is shown.
            if (PlayerPices != 0)
            {
                if (PlayerPices != 1)
                {
                    for (int i = 0; i < PlayerPices - 1; i++)
                    {
                        AddRewark[i].fillAmount = 1.0f;
                        AddRewark[i].gameObject.SetActive(true);
                    }
                }
                // The newest piece is the one at index PlayerPices - 1, so PlayerPices 1 shows
                // only Bar1, filling from empty.
                AddRewark[PlayerPices - 1].gameObject.SetActive(true);
                AddRewark[PlayerPices - 1].fillAmount = 0f;
                FillingPiece = AddRewark[PlayerPices - 1];

            }
        }
        /// <summary>
        /// 进度条动画播放
        /// </summary>
        public void ImageAdd()
        {
            // Each frame adds that frame's delta time to the fill, so a piece fills in about one
            // second. Image clamps fillAmount to the 0..1 range, which lets the exact comparison
            // with 1.0 succeed and clear FillingPiece. After that the method does nothing until
            // ReBar sets a new piece.
            if (FillingPiece != null)
            {
                FillingPiece.fillAmount += Time.deltaTime;
                if (FillingPiece.fillAmount == 1.0f)
                {
                    FillingPiece = null;
                }
            }
           
        }
        #endregion 

        #region 皮肤预览功能
        //获得新的皮肤
        public void GiftEff1()
        {
            // Shows a preview for every stored item whose IsGet is true, going through the
            // building, army and army colour lists in that order, and clears the flag so the item
            // is not previewed again. Each list is written back even if no entry changed. Items
            // with no matching preloaded image still have their flag cleared, but get no preview.
            List<PlayerBuildings> playerBuildings = JsonConvert.DeserializeObject<List<PlayerBuildings>>(GameEntry.Setting.GetString("Player.Bulidings"));
            for (int i = 0; i < playerBuildings.Count; i++)
            {
                if (playerBuildings[i].IsGet == true)
                {
                    playerBuildings[i].IsGet = false;
                    GiftEff2(playerBuildings[i].Name);
                }
            }
            string playerBuildingsJson = JsonConvert.SerializeObject(playerBuildings);
            GameEntry.Setting.SetString("Player.Bulidings", playerBuildingsJson);

            List<PlayerArmys> playerArmys = JsonConvert.DeserializeObject<List<PlayerArmys>>(GameEntry.Setting.GetString("Player.Armys"));
            for (int i = 0; i < playerArmys.Count; i++)
            {
                if (playerArmys[i].IsGet == true)
                {
                    playerArmys[i].IsGet = false;
                    GiftEff2(playerArmys[i].Name);
                }
            }
            string playeArmysJson = JsonConvert.SerializeObject(playerArmys);
            GameEntry.Setting.SetString("Player.Armys", playeArmysJson);

            List<PlayerArmyColors> playerArmyColors = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(GameEntry.Setting.GetString("Player.ArmyColors"));
            for (int i = 0; i < playerArmyColors.Count; i++)
            {
                if (playerArmyColors[i].IsGet == true)
                {
                    playerArmyColors[i].IsGet = false;
                    GiftEff2(playerArmyColors[i].Name);
                }
            }
            string playerArmyColorsJson = JsonConvert.SerializeObject(playerArmyColors);
            GameEntry.Setting.SetString("Player.ArmyColors", playerArmyColorsJson);
        }

        //复制粘贴预览
        public void GiftEff2(string name)
        {

            // Builds one preview from the first ImageData whose name matches. With no match it
            // returns before anything is cloned.
            Sprite sprite = null;
            string tempName = null;
            List<ImageData> imageDatas = ProcedurePreload.m_ImageData;
            for(int i = 0; i < imageDatas.Count; i++)
            {
                if(name == imageDatas[i].name)
                {
                    sprite = imageDatas[i].sprite;
                    break;
                }
            }
            if(sprite == null) { return; }
            // The clone copies the template's anchored position and rotation. It is then moved
            // under ShopObj, and SetParent's default keeps its world position during the move.
            GiftKL = UnityEngine.Object.Instantiate(GiftImg, GiftImg.transform.parent);
            GiftKL.GetComponent<RectTransform>().anchoredPosition = GiftImg.GetComponent<RectTransform>().anchoredPosition;
            GiftKL.GetComponent<RectTransform>().rotation = GiftImg.GetComponent<RectTransform>().rotation;
            GiftKL.transform.SetParent(ShopObj.transform);
            // The sprite goes on the clone's nested Image/Image child, and SetNativeSize sizes it
            // to the sprite before scaling.
            GiftKL.transform.Find("Image/Image").GetComponent<Image>().sprite = sprite;
            GiftKL.transform.Find("Image/Image").GetComponent<Image>().SetNativeSize();
            // Names of four characters or fewer leave tempName empty, so they get scale 1. Longer
            // names whose first four characters are City are drawn at 0.4 scale.
            tempName = "";
            if(name.Length >4)
            {
                tempName = name.Substring(0, 4);
            }
           
            if (tempName == "City")
            {
                GiftKL.transform.Find("Image/Image").GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 1f);
            }
            else
            {
                GiftKL.transform.Find("Image/Image").GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
            // Every name longer than four characters is tinted from the TBPropColor row for the
            // stored Player.ArmyColor id. That row's CityColor is parsed as a hex colour after a
            // leading # is added, and the id must parse as an integer.
            if (name.Length > 4)
            {
                string colorId = GameEntry.Setting.GetString("Player.ArmyColor");
                TBPropColor colorRow = GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(int.Parse(colorId));
                Color color;
                ColorUtility.TryParseHtmlString("#" + colorRow.CityColor, out color);
                GiftKL.transform.Find("Image/Image").GetComponent<Image>().color = color;
            }
            
            GiftKL.SetActive(true);
            // TBAudio row 17 plays in the UI group once per preview, so several gained items play
            // it several times.
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                string soundName = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(17).AudioName);
                GameEntry.Sound.PlaySound(soundName, "UI");
            }
        }

        //消除皮肤预览
        public void REmoveImg()
        {
            // Fades the latest preview's own image and its Image child to transparent over 0.2
            // seconds with DOTween. The clone stays active. GiftKL is only set by GiftEff2, so a
            // preview must exist before this is called.
            GiftKL.GetComponent<Image>().DOFade(0f, 0.2f);
            GiftKL.transform.Find("Image").GetComponent<Image>().DOFade(0f, 0.2f);
        }
        #endregion 

        #region 士兵升级模块
        //获取最小的数
        public int GetSmall(int a, int b, int c)
        {
            // Returns the smallest of the three values. Example: for (3, 1, 2) the a>b branch sets
            // min to 1, and it stays 1 because 1 is not greater than 2. On a tie between a and b,
            // a is kept: (2, 2, 5) returns a.
            int min = 0;
            if (a>b)
            {
                min = b;
                if(min > c)
                {
                    min = c;
                }
            }
            else
            {
                min = a;
                if(min > c)
                {
                    min = c;
                }
            }
            return min;
        }
        /// <summary>
        /// 更新按钮显示
        /// </summary>
        public void ReData()
        {
            // Redraws the three upgrade buttons in two passes. The first pass works out, for each
            // slot, whether the next level is affordable and its price; a slot already at dataLen
            // counts as affordable with price 0. The second pass gives each button one of four
            // looks: gold price, full level, rewarded video, or gray and disabled. When several
            // slots are unaffordable, only the one at the lowest level gets the video look and the
            // others turn gray.
            bool IsCountOk = true;
            bool IsSpeedOk = true;
            bool IsOutLineOk = true;

            float CountCost = 0;
            float SpeedCost = 0;
            float OutLineCost = 0;

            // min is read only when all three slots are unaffordable, to choose which one offers
            // the video.
            int min = GetSmall(PlayerCount, PlayerSpeed, PlayerOutline);
            var UpDataTables = GameEntry.DataTable.GetDataTable<TBUpgrade>();
            // dataLen is the number of TBUpgrade rows, which is the top level. The rows for the
            // current levels fetched below supply each button's middle value. The next-level rows
            // fetched inside the branches supply the prices.
            int dataLen = UpDataTables.Count;
            var countLevelTable = UpDataTables.GetDataRow(PlayerCount);
            var speedLevelTable = UpDataTables.GetDataRow(PlayerSpeed);
            // The branches below test which slots are maxed, because a maxed slot has no next row
            // to price. Example: dataLen 10, count 10, speed 4, outline 7 reaches the last else of
            // the first block, which prices rows 5 and 8.
            var outLineLevelTable = UpDataTables.GetDataRow(PlayerOutline);


            //所有等级超过的情况
            if (PlayerCount == dataLen)
            {
                if (PlayerSpeed == dataLen && PlayerOutline == dataLen)
                {
                    IsCountOk = true;
                    IsSpeedOk = true;
                    IsOutLineOk = true;
                }
                //士兵速度没有到满级
                else if (PlayerSpeed == dataLen && PlayerOutline != dataLen)
                {
                    IsCountOk = true;
                    IsSpeedOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerOutline + 1);
                    if (PlayerGold < DataRow.Slot3Cost)
                    {
                        IsOutLineOk = false;
                    }
                    OutLineCost = DataRow.Slot3Cost;
                }
                else if (PlayerSpeed != dataLen && PlayerOutline == dataLen)
                {
                    IsCountOk = true;
                    IsOutLineOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerSpeed + 1);
                    if (PlayerGold < DataRow.Slot2Cost)
                    {
                        IsSpeedOk = false;
                    }
                    SpeedCost = DataRow.Slot2Cost;

                }
                else
                {
                    var SpeedDataRow = UpDataTables.GetDataRow(PlayerSpeed + 1);
                    var OutLineDataRow = UpDataTables.GetDataRow(PlayerOutline + 1);
                    if (PlayerGold < SpeedDataRow.Slot2Cost)
                    {
                        IsSpeedOk = false;
                    }
                    if (PlayerGold < OutLineDataRow.Slot3Cost)
                    {
                        IsOutLineOk = false;
                    }
                    SpeedCost = SpeedDataRow.Slot2Cost;
                    OutLineCost = OutLineDataRow.Slot3Cost;
                }
            }
            else if (PlayerSpeed == dataLen)
            {
                if (PlayerCount == dataLen && PlayerOutline == dataLen)
                {
                    IsCountOk = true;
                    IsSpeedOk = true;
                    IsOutLineOk = true;
                }
                else if (PlayerCount == dataLen && PlayerOutline != dataLen)
                {
                    IsCountOk = true;
                    IsSpeedOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerOutline + 1);
                    if (PlayerGold < DataRow.Slot3Cost)
                    {
                        IsOutLineOk = false;
                    }
                    OutLineCost = DataRow.Slot3Cost;
                }
                else if (PlayerCount != dataLen && PlayerOutline == dataLen)
                {
                    IsSpeedOk = true;
                    IsOutLineOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerCount + 1);
                    if (PlayerGold < DataRow.Slot1Cost)
                    {
                        IsCountOk = false;
                    }
                    CountCost = DataRow.Slot1Cost;

                }
                else
                {
                    var CountDataRow = UpDataTables.GetDataRow(PlayerCount + 1);
                    var OutLineDataRow = UpDataTables.GetDataRow(PlayerOutline + 1);
                    if (PlayerGold < CountDataRow.Slot1Cost)
                    {
                        IsCountOk = false;
                    }
                    if (PlayerGold < OutLineDataRow.Slot3Cost)
                    {
                        IsOutLineOk = false;
                    }
                    CountCost = CountDataRow.Slot1Cost;
                    OutLineCost = OutLineDataRow.Slot3Cost;
                }
            }
            else if (PlayerOutline == dataLen)
            {
                if (PlayerCount == dataLen && PlayerSpeed == dataLen)
                {
                    IsCountOk = true;
                    IsSpeedOk = true;
                    IsOutLineOk = true;
                }
                else if (PlayerCount == dataLen && PlayerSpeed != dataLen)
                {
                    IsCountOk = true;
                    IsOutLineOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerSpeed + 1);
                    if (PlayerGold < DataRow.Slot2Cost)
                    {
                        IsSpeedOk = false;
                    }
                    SpeedCost = DataRow.Slot2Cost;
                }
                else if (PlayerCount != dataLen && PlayerSpeed == dataLen)
                {
                    IsSpeedOk = true;
                    IsOutLineOk = true;
                    var DataRow = UpDataTables.GetDataRow(PlayerCount + 1);
                    if (PlayerGold < DataRow.Slot1Cost)
                    {
                        IsCountOk = false;
                    }
                    CountCost = DataRow.Slot1Cost;

                }
                else
                {
                    var CountDataRow = UpDataTables.GetDataRow(PlayerCount + 1);
                    var SpeedDataRow = UpDataTables.GetDataRow(PlayerSpeed + 1);
                    if (PlayerGold < CountDataRow.Slot1Cost)
                    {
                        IsCountOk = false;
                    }
                    if (PlayerGold < SpeedDataRow.Slot2Cost)
                    {
                        IsSpeedOk = false;
                    }
                    CountCost = CountDataRow.Slot1Cost;
                    SpeedCost = SpeedDataRow.Slot2Cost;
                }
            }
            else
            {
                // Here no slot is maxed, so all three next rows are priced. Example: PlayerGold
                // 100 with next prices 80, 120 and 150 leaves only the count slot affordable.
                var CountDataRow = UpDataTables.GetDataRow(PlayerCount + 1);
                var SpeedDataRow = UpDataTables.GetDataRow(PlayerSpeed + 1);
                var OutLineDataRow = UpDataTables.GetDataRow(PlayerOutline + 1);
                if (PlayerGold < CountDataRow.Slot1Cost)
                {
                    IsCountOk = false;
                }
                if (PlayerGold < SpeedDataRow.Slot2Cost)
                {
                    IsSpeedOk = false;
                }
                if (PlayerGold < OutLineDataRow.Slot3Cost)
                {
                    IsOutLineOk = false;
                }
                CountCost = CountDataRow.Slot1Cost;
                SpeedCost = SpeedDataRow.Slot2Cost;
                OutLineCost = OutLineDataRow.Slot3Cost;
            }


            // The count slot is affordable here. A maxed slot disables its button and shows the
            // full-level text with dashes for the price, but keeps the gold badge visible. An
            // affordable slot shows its price and keeps its button enabled.
            if (IsCountOk == true)
            {
                if (PlayerCount == dataLen)
                {
                    GlodObjCount.SetActive(true);
                    VideoObjCount.SetActive(false);
                    StartCountObj.GetComponent<Image>().sprite = countSprie;
                    StartCountObj.GetComponent<Button>().enabled = false;
                    StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                    StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                    StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                }
                else
                {
                    GlodObjCount.SetActive(true);
                    VideoObjCount.SetActive(false);
                    StartCountObj.GetComponent<Image>().sprite = countSprie;
                    StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                    StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                    StartCountObj.GetComponent<Button>().enabled = true;
                    StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();

                }

                if (IsSpeedOk == true)
                {
                    if (PlayerSpeed == dataLen)
                    {
                        VideoObjSpeed.SetActive(false);
                        GlodObjSpeed.SetActive(true);
                        GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                        GrowSpeedObj.GetComponent<Button>().enabled = false;
                        // Slot2Value is shown divided by 1000 as a float, so a stored 1500
                        // displays as 1.5.
                        GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                        GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                        GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                    }
                    else
                    {
                        VideoObjSpeed.SetActive(false);
                        GlodObjSpeed.SetActive(true);
                        GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                        GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                        GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                        GrowSpeedObj.GetComponent<Button>().enabled = true;
                        GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                    }

                    if (IsOutLineOk == true)
                    {
                        if (PlayerOutline == dataLen)
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                        }
                        else
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }
                    }
                    else
                    {
                        // Outline is the only unaffordable slot, so it gets the video look. The
                        // video badge is on and the button stays enabled, so a tap reaches
                        // UpOutLine, which offers the ad. The price text is not rewritten because
                        // the gold badge is hidden.
                        OutLineGoldObj.GetComponent<Button>().enabled = true;
                        OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                        VideoObjOutLine.SetActive(true);
                        GlodObjOutline.SetActive(false);
                        OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                        OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                    }
                }
                else
                {
                    if (IsOutLineOk == true)
                    {
                        // Speed is the only unaffordable slot and takes the video look. The
                        // outline slot below is drawn as affordable or maxed.
                        GrowSpeedObj.GetComponent<Button>().enabled = true;
                        GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                        VideoObjSpeed.SetActive(true);
                        GlodObjSpeed.SetActive(false);
                        GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                        GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                        if (PlayerOutline == dataLen)
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                        }
                        else
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }
                    }
                    else
                    {
                        // Both speed and outline are unaffordable. The slot at the lower level
                        // gets the video, and the other turns gray with its button disabled; on a
                        // tie outline gets the video. Example: speed 3, outline 5 gives speed the
                        // video; speed 5, outline 5 gives outline the video.
                        if (PlayerSpeed >= PlayerOutline)
                        {
                            VideoObjSpeed.SetActive(false);
                            GlodObjSpeed.SetActive(true);
                            GrowSpeedObj.GetComponent<Button>().enabled = false;
                            GrowSpeedObj.GetComponent<Image>().sprite = graySprite;
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            VideoObjOutLine.SetActive(true);
                            GlodObjOutline.SetActive(false);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                        }
                        else
                        {
                            GrowSpeedObj.GetComponent<Button>().enabled = true;
                            GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                            VideoObjSpeed.SetActive(true);
                            GlodObjSpeed.SetActive(false);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.GetComponent<Image>().sprite = graySprite;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }
                    }
                }
            }
            else
            {
                // From here on the count slot is unaffordable.
                if (IsSpeedOk == true)
                {
                    if (PlayerSpeed == dataLen)
                    {
                        VideoObjSpeed.SetActive(false);
                        GlodObjSpeed.SetActive(true);
                        GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                        GrowSpeedObj.GetComponent<Button>().enabled = false;
                        GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                        GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                        GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";

                    }
                    else
                    {
                        VideoObjSpeed.SetActive(false);
                        GlodObjSpeed.SetActive(true);
                        GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                        GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                        GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                        GrowSpeedObj.GetComponent<Button>().enabled = true;
                        GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                    }
                    if (IsOutLineOk == true)
                    {
                        if (PlayerOutline == dataLen)
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                        }
                        else
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }

                        // Count is the only unaffordable slot, so it alone shows the video badge,
                        // with its button enabled so UpCount can offer the ad.
                        VideoObjCount.SetActive(true);
                        GlodObjCount.SetActive(false);
                        StartCountObj.GetComponent<Image>().sprite = countSprie;
                        StartCountObj.GetComponent<Button>().enabled = true;
                        StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                        StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();

                    }
                    else
                    {
                        // Count and outline are unaffordable. The lower level gets the video and a
                        // tie favours outline. Example: count 2, outline 6 gives count the video
                        // and grays outline.
                        if (PlayerCount >= PlayerOutline)
                        {
                            StartCountObj.GetComponent<Button>().enabled = false;
                            StartCountObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjCount.SetActive(false);
                            GlodObjCount.SetActive(true);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            VideoObjOutLine.SetActive(true);
                            GlodObjOutline.SetActive(false);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                        }
                        else
                        {
                            StartCountObj.GetComponent<Button>().enabled = true;
                            StartCountObj.GetComponent<Image>().sprite = countSprie;
                            VideoObjCount.SetActive(true);
                            GlodObjCount.SetActive(false);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }

                    }
                }
                else
                {
                    if (IsOutLineOk == true)
                    {
                        if (PlayerOutline == dataLen)
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级已满";
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = "————";
                        }
                        else
                        {
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();
                        }
                        // Count and speed are unaffordable while outline is affordable. The lower
                        // of the two gets the video, and a tie favours speed. Example: count 4,
                        // speed 4 grays count and gives speed the video.
                        if (PlayerCount >= PlayerSpeed)
                        {
                            StartCountObj.GetComponent<Button>().enabled = false;
                            StartCountObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjCount.SetActive(false);
                            GlodObjCount.SetActive(true);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = true;
                            GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                            VideoObjSpeed.SetActive(true);
                            GlodObjSpeed.SetActive(false);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                        }
                        else
                        {
                            StartCountObj.GetComponent<Button>().enabled = true;
                            StartCountObj.GetComponent<Image>().sprite = countSprie;
                            VideoObjCount.SetActive(true);
                            GlodObjCount.SetActive(false);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = false;
                            GrowSpeedObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjSpeed.SetActive(false);
                            GlodObjSpeed.SetActive(true);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                        }
                    }
                    else
                    {
                        // All three slots are unaffordable, and exactly one, at the lowest level,
                        // takes the video. Ties are settled by the order of the checks: all levels
                        // equal, or outline lowest, picks outline, then speed, then count.
                        // Example: levels 2, 2, 3 give min 2, which is not outline's 3 but equals
                        // speed, so speed gets the video and count and outline turn gray.
                        if (PlayerCount == PlayerSpeed && PlayerSpeed == PlayerOutline)
                        {
                            StartCountObj.GetComponent<Button>().enabled = false;
                            StartCountObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjCount.SetActive(false);
                            GlodObjCount.SetActive(true);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = false;
                            GrowSpeedObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjSpeed.SetActive(false);
                            GlodObjSpeed.SetActive(true);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            VideoObjOutLine.SetActive(true);
                            GlodObjOutline.SetActive(false);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                        }
                        else if (min == PlayerOutline)
                        {
                            StartCountObj.GetComponent<Button>().enabled = false;
                            StartCountObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjCount.SetActive(false);
                            GlodObjCount.SetActive(true);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = false;
                            GrowSpeedObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjSpeed.SetActive(false);
                            GlodObjSpeed.SetActive(true);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = true;
                            OutLineGoldObj.GetComponent<Image>().sprite = outlineSprite;
                            VideoObjOutLine.SetActive(true);
                            GlodObjOutline.SetActive(false);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                        }
                        else if (min == PlayerSpeed)
                        {
                            StartCountObj.GetComponent<Button>().enabled = false;
                            StartCountObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjCount.SetActive(false);
                            GlodObjCount.SetActive(true);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            StartCountObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = CountCost.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = true;
                            GrowSpeedObj.GetComponent<Image>().sprite = speedSprite;
                            VideoObjSpeed.SetActive(true);
                            GlodObjSpeed.SetActive(false);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();

                        }
                        else if (min == PlayerCount)
                        {
                            StartCountObj.GetComponent<Button>().enabled = true;
                            StartCountObj.GetComponent<Image>().sprite = countSprie;
                            VideoObjCount.SetActive(true);
                            GlodObjCount.SetActive(false);
                            StartCountObj.transform.Find("Mid/Count").GetComponent<Text>().text = countLevelTable.Slot1Value.ToString();
                            StartCountObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerCount.ToString();
                            GrowSpeedObj.GetComponent<Button>().enabled = false;
                            GrowSpeedObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjSpeed.SetActive(false);
                            GlodObjSpeed.SetActive(true);
                            GrowSpeedObj.transform.Find("Mid/Count").GetComponent<Text>().text = (speedLevelTable.Slot2Value / 1000.0f).ToString();
                            GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerSpeed.ToString();
                            GrowSpeedObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = SpeedCost.ToString();
                            OutLineGoldObj.GetComponent<Button>().enabled = false;
                            OutLineGoldObj.GetComponent<Image>().sprite = graySprite;
                            VideoObjOutLine.SetActive(false);
                            GlodObjOutline.SetActive(true);
                            OutLineGoldObj.transform.Find("Mid/Count").GetComponent<Text>().text = outLineLevelTable.Slot3Value.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Level").GetComponent<Text>().text = "等级" + PlayerOutline.ToString();
                            OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text = OutLineCost.ToString();

                        }
                    }
                }
            }
        }
        #endregion 

        #region 测试功能
        //删档功能
        public void Remove()
        {
            // Wipes every saved setting. This method rebuilds nothing, and the fields and texts
            // keep their current values.
            GameEntry.Setting.RemoveAllSettings();
            Debug.Log("删档成功，请重开游戏");
        }

        //测试重刷数据
        public void TestShanDang()
        {
            // Clears all settings and regenerates starting data through a new ProcedurePreload
            // instance's ProducePlayerData, then shows the new gold. Level, upgrade buttons and
            // the bar are not redrawn here.
            GameEntry.Setting.RemoveAllSettings();
            ProcedurePreload preload = new ProcedurePreload();
            preload.ProducePlayerData();
            int goldNumber = GameEntry.Setting.GetInt("Player.Gold");
            GoldText.text = goldNumber.ToString();


        }
        //关卡调转功能
        public void TestTiaoGuan()
        {
            // Reads the level number typed into tiaoGuan's InputField; int.Parse throws on empty
            // or non-numeric text. The number is matched against TBLevel's LevelSort, and the
            // matching row's Id is saved as Player.Stage. Example: typing 12 with a row whose
            // LevelSort is 12 and Id is 40 saves 40. With no match the stage is unchanged, but the
            // main UI is still reopened and the camera reset.
            int LevelNumber = int.Parse(tiaoGuan.transform.Find("InputField").GetComponent<InputField>().text);
            var dataRows = GameEntry.DataTable.GetDataTable<TBLevel>().GetAllDataRows();
            bool found = false;
            for (int i = 0; i < dataRows.Length; i++)
            {
                if (LevelNumber == dataRows[i].LevelSort)
                {
                    found = true;
                    LevelNumber = dataRows[i].Id;
                    break;
                }
            }
            if (found == true)
            {
                GameEntry.Setting.SetInt("Player.Stage", LevelNumber);
            }
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            game.OpenMainUI(true, false);
            game.ResetCamera();
            
        }
        //修改金币数量
        public void TestXiuGaiJinBi()
        {
            // Sets gold to the typed value in settings, in the text and in the field, so later
            // upgrade taps are priced against it. The text must parse as an int, or int.Parse
            // throws.
            int TestGlod = int.Parse(gaiJinBi.transform.Find("InputField").GetComponent<InputField>().text);
            GameEntry.Setting.SetInt("Player.Gold", TestGlod);
            GoldText.text = TestGlod.ToString();
            PlayerGold = TestGlod;
        }
        #endregion 
    }
}
