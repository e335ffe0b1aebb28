/*
 * Victory panel that, on opening, advances the saved level, stage and piece count and credits the
 * stage's gold reward, then plays a coin animation when the player leaves or finishes a rewarded
 * ad. Leave and VideoGet both build twenty coins in AddGold, and the GoldEff coroutine runs a
 * burst, a count-up of the gold text and a flight of the coins to the counter icon. When the
 * flight ends, Leave1 checks whether the piece count has reached the gap to the next shop unlock
 * and grants the latest unlocked shop item if so. It then saves each city's camp through
 * WriteCityData and opens either the box panel or the main UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrivoNix;
using MelneTec;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Random = UnityEngine.Random;

namespace PrivoNix
{
    public class Winpanel : UGuiForm
    {
        public GameObject GoldText;
        public Text Gold;
        public Button videoBtn;
        public Button CloseBtn;
        public GameObject GoldImg;
        public GameObject Content;
        public GameObject Target;
        public GameObject FinalFa;
        public RectTransform FinalPos;
        //爆开飞出时长
        private float boomFly;
        //爆开延迟间隔
        private float boomDelay;
        //飞往目标时长
        private float goldFly;
        //后续飞出延迟间隔
        private float flyDelay;
        //爆开位置随机宽度
        private float boomWidth;
        //爆开位置随机高度
        private float boomHeight;
        /// <summary>
        /// 动画序列
        /// </summary>
        private Sequence s;
        /// <summary>
        /// 动画延迟
        /// </summary>
        private float flyDelayTotal;
        /// <summary>
        /// 飞行时间
        /// </summary>
        private float flyTime;
        /// <summary>
        /// Coins made by AddGold and shared by the animation coroutines; created fresh in OnOpen,
        /// emptied after the flight or on close.
        /// </summary>
        private List<Gold> Golds;
        /// <summary>
        /// Level after the increment in OnOpen; Leave1 compares it against shop unlock levels.
        /// </summary>
        private int Level;
        //等级数量
        private int LevelCount;
        /// <summary>
        /// Reward read from the stage row that was current before OnOpen advanced the stage.
        /// </summary>
        private int GameGold;
        /// <summary>
        /// Gold saved before this win; the count-up animates from it and the reward is added to it.
        /// </summary>
        private int m_Gold;
        /// <summary>
        /// Piece count after OnOpen's increment; Leave1 resets it to 0 once it equals the unlock
        /// gap.
        /// </summary>
        private int Pieces;
        /// <summary>
        /// Set only by Leave, so the full-screen ad check in Leave1 can pass only after the plain
        /// leave path, not after the rewarded ad.
        /// </summary>
        private bool IsWin;
        /// <summary>
        /// All settings writes here happen as soon as the panel opens, before any button is
        /// pressed, so closing the panel early still keeps the new level, stage, pieces and gold.
        /// </summary>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(0);
            // Puts the form back at the anchor origin and re-enables the buttons that Leave and
            // VideoGet disable to block a second press.
            this.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            videoBtn.enabled = true;
            CloseBtn.enabled = true;

            IsWin = false;

            boomFly = 0.2f;
            boomDelay = 0.01f;
            goldFly = 0.75f;
            flyDelay = 0.035f;
            boomWidth = 360f;
            boomHeight = 300f;

            LevelCount = 0;

            m_Gold = GameEntry.Setting.GetInt("Player.Gold");
            GoldText.GetComponent<Text>().text = m_Gold.ToString();

            Level = GameEntry.Setting.GetInt("Player.Level");
            // Incremented and saved straight away, so the stored level rises by one on every open
            // of this panel.
            Level++;

            GameEntry.Setting.SetInt("Player.Level", Level);
            int stage = GameEntry.Setting.GetInt("Player.Stage");
            // The reward comes from the stage row before the stage is advanced below.
            TBLevel currentTable = GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(stage);
            GameGold = currentTable.LevelReward;

            Pieces = GameEntry.Setting.GetInt("Player.Pieces");

            Pieces++;
            GameEntry.Setting.SetInt("Player.Pieces", Pieces);

            // Reads the same stage again and replaces it with the NextLevel of the row whose Id
            // matches; if no row matches, the stage is saved unchanged.
            int newStage = GameEntry.Setting.GetInt("Player.Stage");
            TBLevel[] tabs = GameEntry.DataTable.GetDataTable<TBLevel>().GetAllDataRows();
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].Id == newStage)
                {
                    newStage = tabs[i].NextLevel;
                    break;
                }
            }

            GameEntry.Setting.SetInt("Player.Stage", newStage);

            this.Gold.text = GameGold.ToString();
            // Saved total is old gold plus the base reward, e.g. 100 + 50 = 150; VideoGet may
            // later overwrite it with the tripled sum.
            GameEntry.Setting.SetInt("Player.Gold", GameGold + m_Gold);

            Golds = new List<Gold>();

            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                // Row 6's sound is played both as a UI sound and through the LongEff sound group.
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(6);
                PlayUISound(audio.AudioName);
                string soundEffectAsset = AssetUtility.GetUISoundAsset(audio.AudioName);
                GameEntry.Sound.PlaySound(soundEffectAsset, "LongEff");
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);

            StopAllCoroutines();

            // Coins remain here only if the form closes mid-animation; after a finished flight
            // GoldFlyToCounter has already destroyed and cleared them.
            if (Golds != null)
            {
                for (int i = 0; i < Golds.Count; i++)
                {
                    Destroy(Golds[i].Encity.gameObject);
                }

                Golds.Clear();
            }
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }
        /// <summary>
        /// Plain leave: disables both buttons, sets IsWin and starts the coin animation with the
        /// gold already saved in OnOpen.
        /// </summary>
        public void Leave()
        {
            videoBtn.enabled = false;
            CloseBtn.enabled = false;
            IsWin = true;
            AddGold();
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(13);
                PlayUISound(audio.AudioName);
            }
        }
        /// <summary>
        /// Requests a rewarded ad with VideoGet as the callback; the click sound plays right away,
        /// whatever the ad outcome.
        /// </summary>
        public void Video()
        {
            MelneTec.AdManager.Instance.ShowRewardedAd("10005", MelneTec.ADType.Settlement_Reward_X2, (s) => VideoGet(s));
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);
                PlayUISound(audio.AudioName);
            }
        }
        public void VideoGet(string result)
        {
            // The callback result is a numeric string; int.Parse throws on anything else.
            int state = int.Parse(result);
            // Any state other than complete leaves gold unchanged and both buttons active, so the
            // player can still leave or try again.
            if (state == (int)PlayAdReslut.IsComplete)
            {
                videoBtn.enabled = false;
                CloseBtn.enabled = false;

                // Replaces the 150 saved in OnOpen with old gold plus three rewards, e.g. 100 + 3
                // × 50 = 250, while the panel shows 150 as the reward.
                GameEntry.Setting.SetInt("Player.Gold", GameGold * 3 + m_Gold);
                this.Gold.text = (GameGold * 3).ToString();

                AddGold();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(13);
                    PlayUISound(audio.AudioName);
                }
            }
            // The report is sent for every callback: a positive state counts as fetched and only
            // the completed state counts as played.
            RewardAdParam param = new RewardAdParam();
            param.adPoint = 20005;
            param.sceneId = 10005;
            param.videoId = 1;
            param.isFetchOk = state > 0 ? 1 : 0;
            param.isPlayOk = state == (int)PlayAdReslut.IsComplete ? 1 : 0;
            MelneTec.AdManager.Instance.SendShowRewardAdEvent(param);

        }

        /// <summary>
        /// Creates 20 inactive coin clones of GoldImg under Content at scale 0.2, each with a
        /// random burst target up to 360 units left or right and 300 up or down of GoldImg's
        /// anchored position, then starts GoldEff. Coins are appended to Golds, so OnOpen must have
        /// created the list.
        /// </summary>
        public void AddGold()
        {
            Vector2 Apos = GoldImg.GetComponent<RectTransform>().anchoredPosition;

            for (int i = 0; i < 20; i++)
            {
                float x = UnityEngine.Random.Range(Apos.x - boomWidth, Apos.x + boomWidth);
                float y = UnityEngine.Random.Range(Apos.y - boomHeight, Apos.y + boomHeight);
                Vector2 pos = new Vector2(x, y);

                GameObject go = Instantiate(GoldImg, Content.transform);
                go.GetComponent<RectTransform>().localScale = new Vector3(0.2f, 0.2f, 1);

                Gold coin = new Gold();
                coin.Encity = go;
                coin.Encity.SetActive(false);
                coin.Targetpos = pos;
                Golds.Add(coin);
            }
            StartCoroutine(GoldEff());
        }

        /// <summary>
        /// Runs the three phases in order; each StartCoroutine is awaited before the next begins.
        /// </summary>
        private IEnumerator GoldEff()
        {
            yield return StartCoroutine(GoldBurst());
            // GoldCountUp returns after one frame, so its 1.5 s tween keeps running while the
            // coins fly; it counts from the old gold to the total saved by this point.
            yield return StartCoroutine(GoldCountUp(GoldText.GetComponent<Text>(), m_Gold, GameEntry.Setting.GetInt("Player.Gold"), 1.5f));
            yield return StartCoroutine(GoldFlyToCounter());
        }

        /// <summary>
        /// Each coin moves to its target over boomFly plus i times a random part of boomDelay, at
        /// most 0.2 + 19 × 0.01 = 0.39 s for the last of 20 coins, while growing from 0.2 to full
        /// scale in boomFly / 4 = 0.05 s.
        /// </summary>
        private IEnumerator GoldBurst()
        {
            s = DOTween.Sequence();
            for (int i = 0; i < Golds.Count; i++)
            {
                Golds[i].Encity.SetActive(true);
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>().DOAnchorPos(Golds[i].Targetpos, boomFly + i * Random.Range(0, boomDelay)).SetEase(Ease.InCubic));
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), boomFly / 4).SetEase(Ease.InCubic));
            }
            // Waits for that largest possible duration, so every burst tween has finished before
            // the count-up starts.
            yield return new WaitForSeconds(boomFly + (Golds.Count - 1) * boomDelay);
        }

        /// <summary>
        /// Sends the coins to the Icon child of FinalFa with staggered, randomised timing, then
        /// destroys them and calls Leave1.
        /// </summary>
        private IEnumerator GoldFlyToCounter()
        {
            s = DOTween.Sequence();
            flyDelayTotal = 0;
            for (int i = 0; i < Golds.Count; i++)
            {
                Golds[i].Encity.SetActive(true);
                // Reparenting puts each coin in the same parent space as Icon, so Icon's
                // anchoredPosition is a usable target; SetParent keeps world position by default,
                // so coins do not jump.
                Golds[i].Encity.transform.SetParent(FinalFa.transform);
                // Start delays accumulate, up to 20 × 0.035 = 0.7 s for the last coin, and each
                // flight time falls between 0.5 and 0.75 s.
                flyDelayTotal += UnityEngine.Random.Range(0, flyDelay);
                flyTime = goldFly - UnityEngine.Random.Range(0, 0.25f);
                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>().DOAnchorPos(FinalFa.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition, flyTime).SetEase(Ease.InCubic));
                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 1), flyTime).SetEase(Ease.InCubic));
                // The fade starts flyDelay before the move ends and lasts flyDelay, so a coin
                // turns transparent just as it arrives.
                s.Insert(flyTime + flyDelayTotal - flyDelay, Golds[i].Encity.GetComponent<UnityEngine.UI.Image>().DOFade(0, flyDelay));
            }
            // goldFly is at least every flight time and flyDelayTotal at least every start delay,
            // so all tweens are done before the coins are destroyed.
            yield return new WaitForSeconds(goldFly + flyDelayTotal);
            for (int i = 0; i < Golds.Count; i++)
            {
                Destroy(Golds[i].Encity.gameObject);
            }
            Golds.Clear();
            // Leave1 runs inside this coroutine and closes the form, ending the animation chain.
            Leave1();

        }

        /// <summary>
        /// Writes the floored tween value to coinText on each update, so the shown number stays
        /// whole while the float moves from startValue to endValue.
        /// </summary>
        private IEnumerator GoldCountUp(Text coinText, int startValue, int endValue, float spaceTime)
        {
            DOTween.To(value => { coinText.text = Mathf.Floor(value).ToString(); }, startValue, endValue, spaceTime);
            yield return null;
        }

        /// <summary>
        /// Assumes shop rows are sorted by ascending LevelUnlock. The piece target is the gap
        /// between the unlock levels around Level: with rows 1, 5, 10 and Level 3 the target is 5 -
        /// 1 = 4. Past the last row's unlock level no pieces are counted and it only returns to the
        /// main UI.
        /// </summary>
        public void Leave1()
        {
            // Both stay 0 if the search below finds no row, which makes LevelCount 0.
            int unlockLevel = 0;
            int lastUnlockLevel = 0;

            TBShop[] tbs = GameEntry.DataTable.GetDataTable<TBShop>().GetAllDataRows();
            if (Level <= tbs[tbs.Length - 1].LevelUnlock)
            {
                // Starts at 1 because each hit also reads the previous row. For Level 1 the first
                // row above 1 is taken, for other levels the first row at or above Level, so with
                // rows 1, 5, 10 Level 5 targets 5 - 1 = 4 and Level 6 targets 10 - 5 = 5.
                for (int i = 1; i < tbs.Length; i++)
                {
                    if (Level == 1)
                    {
                        if (tbs[i].LevelUnlock <= Level)
                        {
                            continue;
                        }
                        else
                        {
                            unlockLevel = tbs[i].LevelUnlock;
                            lastUnlockLevel = tbs[i - 1].LevelUnlock;
                            break;
                        }
                    }
                    else
                    {
                        if (tbs[i].LevelUnlock >= Level)
                        {
                            unlockLevel = tbs[i].LevelUnlock;
                            lastUnlockLevel = tbs[i - 1].LevelUnlock;
                            break;
                        }
                    }

                }
                LevelCount = unlockLevel - lastUnlockLevel;
                // Pieces already includes this win from OnOpen and must equal the gap exactly; a
                // match resets it to 0 and grants an item.
                if (Pieces == LevelCount)
                {
                    Pieces = 0;
                    GameEntry.Setting.SetInt("Player.Pieces", Pieces);

                    GameFramework.DataTable.IDataTable<TBShop> shopTable = GameEntry.DataTable.GetDataTable<TBShop>();
                    int type = 0;
                    string name = "";
                    TBShop[] tBShops = shopTable.GetAllDataRows();
                    // Keeps the last row whose unlock level is at most Level, e.g. rows 1, 5, 10
                    // with Level 7 give row 5's type and prefab.
                    for (int i = 0; i < tBShops.Length; i++)
                    {
                        if (tBShops[i].LevelUnlock <= Level)
                        {
                            type = tBShops[i].ItemType;
                            name = tBShops[i].Prefab;
                        }
                    }

                    // Types 1, 2 and 3 append an entry that is neither got nor unlocked to the
                    // buildings, armies or army colours list stored as JSON; any other type adds
                    // nothing.
                    if (type == 1)
                    {
                        List<PlayerBuildings> playerBulidingss = JsonConvert.DeserializeObject<List<PlayerBuildings>>(GameEntry.Setting.GetString("Player.Bulidings"));
                        PlayerBuildings playerBulidings = new PlayerBuildings();
                        playerBulidings.Name = name;
                        playerBulidings.IsGet = false;
                        playerBulidings.IsUnlock = false;
                        playerBulidingss.Add(playerBulidings);

                        string json = JsonConvert.SerializeObject(playerBulidingss);
                        GameEntry.Setting.SetString("Player.Bulidings", json);
                    }
                    else if (type == 2)
                    {
                        List<PlayerArmys> playerArms = JsonConvert.DeserializeObject<List<PlayerArmys>>(GameEntry.Setting.GetString("Player.Armys"));
                        PlayerArmys playerArmys = new PlayerArmys();
                        playerArmys.Name = name;
                        playerArmys.IsGet = false;
                        playerArmys.IsUnlock = false;
                        playerArms.Add(playerArmys);

                        string json = JsonConvert.SerializeObject(playerArms);
                        GameEntry.Setting.SetString("Player.Armys", json);
                    }
                    else if (type == 3)
                    {

                        List<PlayerArmyColors> playerArmyColors = JsonConvert.DeserializeObject<List<PlayerArmyColors>>(GameEntry.Setting.GetString("Player.ArmyColors"));
                        PlayerArmyColors playerArmyColor = new PlayerArmyColors();
                        playerArmyColor.Name = name;
                        playerArmyColor.IsGet = false;
                        playerArmyColor.IsUnlock = false;
                        playerArmyColors.Add(playerArmyColor);

                        string json = JsonConvert.SerializeObject(playerArmyColors);
                        GameEntry.Setting.SetString("Player.ArmyColors", json);
                    }

                    // The form is closed and its coroutines stopped before the city data is saved
                    // and the box panel opened.
                    Close(true, false);
                    StopAllCoroutines();
                    WriteCityData();
                    GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("BoxGetPanel"), Constant.UIGroupNames.DefaultGroup, true);

                }
                else
                {
                    // Without a full set of pieces the panel hands back to the main game UI and
                    // resets the camera.
                    Close(true, false);
                    WriteCityData();
                    Game game_1 = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
                    game_1.OpenMainUI(true,true);
                    game_1.ResetCamera();

                }
                // The full-screen ad needs a saved GameCount that is a multiple of 5 and the Leave
                // path; it is checked only while Level is within the shop's unlock range.
                if (GameEntry.Setting.GetInt("Player.GameCount") % 5 == 0 && IsWin)
                {
                    MelneTec.AdManager.Instance.ShowFullScreenAd("10005", null);
                    MelneTec.AdManager.Instance.SendShowFullScreenAdEvent(MelneTec.FullScreenAdPoint.Win);
                }
            }
            else
            {
                // This path still saves the city data, and never shows the full-screen ad.
                Close(true, false);
                WriteCityData();
                Game game_1 = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
                game_1.OpenMainUI(true,true);
                game_1.ResetCamera();
            }

        }

        /// <summary>
        /// 记录当前城市归属情况
        /// </summary>
        public void WriteCityData()
        {
            // Starts from the previously saved list, if any, so cities absent from the current
            // game keep their earlier entries.
            List<OutlineCity> oucitys = new List<OutlineCity>();
            if (GameEntry.Setting.HasSetting("Player.CityData"))
            {
                oucitys = JsonConvert.DeserializeObject<List<OutlineCity>>(GameEntry.Setting.GetString("Player.CityData"));
            }
            Game game_1 = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            foreach (KeyValuePair<int, City> city in game_1.cities)
            {
                // Entries are keyed by the name of the city's root object, so two cities under the
                // same root name leave only the later one.
                string citiesRoot = game_1.GetCityRoot(city.Value.GetCityData().CityId).name;
                OutlineCity outlineCity = new OutlineCity();
                outlineCity.cityplanename = citiesRoot;
                outlineCity.CampId = city.Value.GetCityData().CampId;
                // A city saved by an earlier win is replaced, not listed twice.
                oucitys.RemoveAll(o => o.cityplanename == citiesRoot);
                oucitys.Add(outlineCity);
            }
            string json = JsonConvert.SerializeObject(oucitys);
            // The whole merged list is saved back as one JSON string under Player.CityData.
            GameEntry.Setting.SetString("Player.CityData", json);
        }
    }

    /// <summary>
    /// Saved form of one city's ownership: the root object name and the camp id written by
    /// WriteCityData.
    /// </summary>
    public class OutlineCity
    {
        public string cityplanename;
        public int CampId;
    }

    /// <summary>
    /// One animated coin: the cloned GameObject and the burst target picked in AddGold.
    /// </summary>
    public class Gold
    {
        public GameObject Encity;
        /// <summary>
        /// 目标位置
        /// </summary>
        public Vector2 Targetpos;
    }

}
