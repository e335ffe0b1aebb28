/*
 * Offline-reward panel. On opening it reads the stored Player.Outline time, whose first eight
 * characters hold month, day, hour and minute as two-digit fields. It turns the time away into
 * gold using the Slot3Value of the TBUpgrade row chosen by Player.OutlineGold. While the panel is
 * open, OnUpdate sweeps Arrow back and forth across five markers and picks a 2×, 3× or 4×
 * multiplier from where it stands. A played rewarded ad (video, then VideoGet) pays GameGold ×
 * Multiplier, while Leave pays plain GameGold. Both run a coin animation, and its count-up
 * completion calls Leave1 to clear Player.Outline and close the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MelneTec;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoNix
{
    public class OutlinePanel : UGuiForm
    {
        public RectTransform pos1;
        public RectTransform pos2;
        public RectTransform pos3;
        public RectTransform pos4;
        public RectTransform pos5;
        /// <summary>
        /// Pos1 to Pos5 are copied from pos1 to pos5 on each open. They are read every frame for
        /// the bounce limits and the multiplier zones.
        /// </summary>
        public Vector2 Pos1;
        public Vector2 Pos2;
        public Vector2 Pos3;
        public Vector2 Pos4;
        public Vector2 Pos5;
        public GameObject Arrow;
        public GameObject GoldImg;
        public GameObject Content;
        public GameObject Target;
        public RectTransform FinalPos;
        public GameObject FinalFa;
        public GameObject GoldText;
        public Text GetGold;
        public Text GetGold1;
        public Text GetGold2;
        public GameObject LostBtn;
        public GameObject VideoBtn;
        public Text timeText;

        private List<Gold> Golds;
        /// <summary>
        /// Speed is the arrow's horizontal speed in units per second. Its sign flips at each
        /// bounce.
        /// </summary>
        private float Speed;
        private bool OpenWard;
        /// <summary>
        /// Btntime counts seconds since opening. After 5 s, LostBtn is shown.
        /// </summary>
        private float Btntime;
        private int Multiplier;
        private int m_Gold;
        private int GameGold;

        private float boomFly;
        private float boomDelay;
        private float goldFly;
        private float flyDelay;
        private float boomWidth;
        private float boomHeight;
        private float flyDelayTotal;
        private float flyTime;
        private Sequence s;

        /// <summary>
        /// isChange records which bounce limit is due next: true means the right edge, false means
        /// the left edge.
        /// </summary>
        private bool isChange;
        /// <summary>
        /// IsVideo gates the live multiplied-gold labels. Leave clears it so the labels keep
        /// showing the base amount.
        /// </summary>
        private bool IsVideo;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(0);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            Golds = new List<Gold>();

            VideoBtn.gameObject.SetActive(true);
            boomFly = .2f;
            boomDelay = .01f;
            goldFly = .75f;
            flyDelay = .035f;
            boomWidth = 360;
            boomHeight = 300;

            isChange = true;
            IsVideo = true;
            OpenWard = true;
            Multiplier = 1;
            Speed = 800;
            Btntime = 0;

            Pos1 = pos1.anchoredPosition;
            Pos2 = pos2.anchoredPosition;
            Pos3 = pos3.anchoredPosition;
            Pos4 = pos4.anchoredPosition;
            Pos5 = pos5.anchoredPosition;

            // The arrow starts 100 units below the middle marker, inside the 4× zone.
            Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(Pos3.x,Pos3.y-100) ;

            m_Gold = GameEntry.Setting.GetInt("Player.Gold");
            GoldText.GetComponent<Text>().text = m_Gold.ToString();

            LostBtn.SetActive(false);
            LostBtn.GetComponent<Button>().enabled = true;
            VideoBtn.GetComponent<Button>().enabled = true;

            string lastTime = GameEntry.Setting.GetString("Player.Outline");
            int level = GameEntry.Setting.GetInt("Player.OutlineGold");
            TBUpgrade upGrade = GameEntry.DataTable.GetDataTable<TBUpgrade>().GetDataRow(level);
            // These lines need Player.Outline to hold at least eight characters, or Substring
            // throws. Each two-character field must also parse as an integer.
            string lastMonth = lastTime.Substring(0, 2);
            string lastToday = lastTime.Substring(2, 2);
            string lastHour = lastTime.Substring(4, 2);
            string lastMinute = lastTime.Substring(6, 2);
            int nowMonth = DateTime.Now.Month;
            int nowToday = DateTime.Now.Day;
            int nowHour = DateTime.Now.Hour;
            int nowMinute = DateTime.Now.Minute;
            // Another month or day (a new year too), or a gap of 4 hours or more, pays a flat 4
            // hours of Slot3Value.
            if (nowMonth != int.Parse(lastMonth) || nowToday != int.Parse(lastToday) || nowHour * 60 + nowMinute - (int.Parse(lastHour) * 60 + int.Parse(lastMinute)) >= 240)  //睡了四个小时或睡觉之间天数不同按四个小时算
            {
                // For example, a Slot3Value of 50 pays 200. This branch alone writes the base
                // reward to Player.Gold on open.
                timeText.text = "04H" + " : " + "00M" + " : " + "00S";
                GameGold = upGrade.Slot3Value * 4;
                GetGold.text = GameGold.ToString();
                GameEntry.Setting.SetInt("Player.Gold",GameGold + m_Gold);
            }
            else
            {
                // This counts minutes since the stored time on the same day. For example, 10:20 to
                // 12:05 gives 105 minutes: outHour is 1 and outMin is 45.
                int lastMin = int.Parse(lastHour)* 60 + int.Parse(lastMinute);
                int elapsedMin = nowHour * 60 + nowMinute - lastMin;
                int outHour = elapsedMin / 60; 
                int outMin = elapsedMin - outHour * 60;
                // outMin is raised to 5 for display only. The gold still uses the raw elapsedMin.
                if (outMin < 5)
                {
                    outMin = 5;
                }
                float outTime = elapsedMin / 60f;
                // Continuing the example, 105 minutes is 1.75 h, so a Slot3Value of 50 gives
                // floor(87.5) = 87.
                GameGold = Mathf.FloorToInt(upGrade.Slot3Value *outTime);

                // Fields below 10 are zero-padded, and seconds are random from 10 to 59. For
                // example, 1 h 45 min shows as "01H : 45M : " followed by the seconds.
                if (outHour>=10 && outMin >=10)
                {
                    timeText.text = outHour + "H" + " : " + outMin + "M" + " : " +UnityEngine.Random.Range(10,60) + "S";
                }
                else if(outHour<10 &&outMin >=10)
                {
                    timeText.text = "0" + outHour + "H" + " : " + outMin + "M"+ " : " + UnityEngine.Random.Range(10, 60) + "S";
                }
                else if (outHour >= 10 && outMin<10)
                {
                    timeText.text = outHour + "H" + " : " + "0" + outMin + "M"+ " : " + UnityEngine.Random.Range(10, 60) + "S";
                }
                else
                {
                    timeText.text = "0" + outHour + "H" + " : " + "0" + outMin + "M"+ " : " + UnityEngine.Random.Range(10, 60) + "S";
                }

                
            }
            // GetGold2 keeps the base amount, while GetGold and GetGold1 show the multiplied
            // amount.
            GetGold2.text = GameGold.ToString();
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            StopAllCoroutines();
            // GameGold is reported with every close, whichever way the reward was paid.
            AdManager.Instance.SendGetOfflineRewardsEvent(GameGold.ToString(),0);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Time.deltaTime is scaled time, so a paused time scale also delays LostBtn.
            Btntime += Time.deltaTime;
            if (Btntime > 5)
            {
                LostBtn.SetActive(true);
            }

            if (OpenWard)
            {
                // The arrow reverses 45 units past the outer markers. isChange stops a second flip
                // while the arrow is still beyond the limit on the next frame. This assumes Pos1.x
                // is less than Pos5.x and Speed starts positive.
                if (Arrow.GetComponent<RectTransform>().anchoredPosition.x > Pos5.x + (45) && isChange)
                {
                    Speed =-Speed;
                    isChange = false;
                }

                if (Arrow.GetComponent<RectTransform>().anchoredPosition.x < Pos1.x - (45) && !isChange)
                {
                    Speed = -Speed;
                    isChange = true;
                }

                Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                    Arrow.GetComponent<RectTransform>().anchoredPosition.x + Speed * Time.deltaTime,
                    Arrow.GetComponent<RectTransform>().anchoredPosition.y);

                float pos = Arrow.GetComponent<RectTransform>().anchoredPosition.x;
                // Each zone is 120 units wide around its marker. Between zones, Multiplier keeps the
                // last value.
                if ((Pos1.x - 60 <= pos && pos < Pos1.x + 60) || (Pos5.x- 60 <= pos && pos < Pos5.x + 60))
                {
                    Multiplier = 2;
                }
                else if ((Pos2.x- 60 <= pos && pos < Pos2.x + 60) || (Pos4.x- 60 <= pos && pos < Pos4.x + 60))
                {
                    Multiplier = 3;
                }
                else if ((Pos3.x- 60 <= pos && pos < Pos3.x + 60))
                {
                    Multiplier = 4;
                }

                if (IsVideo)
                {
                    // For example, a GameGold of 87 at 3× shows 261 on both labels.
                    int gold = GameGold * Multiplier;
                    GetGold.text = gold.ToString();
                    GetGold1.text = gold.ToString();
                }
            }
        }

        public void video()
        {
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(2);
                PlayUISound(audio.AudioName);
            }
            // The ad's result string is handed to VideoGet, which parses it as an integer code.
            AdManager.Instance.ShowRewardedAd("10007", ADType.Offline_Reward_X2,result =>
            {
                VideoGet(result);
            });
        }
        public void VideoGet(string result)
        {
            // int.Parse throws on a result that is not numeric. A code of 2 counts as played, and
            // any positive code counts as fetched.
            int code = int.Parse(result);
            if (code == 2)
            {
                LostBtn.GetComponent<Button>().enabled = false;
                VideoBtn.gameObject.SetActive(false);
                // Stopping the sweep freezes Multiplier before it is used to pay, so the amount
                // shown is the amount saved.
                OpenWard = false;

                // For example, a GameGold of 120 at 3× saves m_Gold + 360. This overwrites the
                // base amount written on open.
                GameEntry.Setting.SetInt("Player.Gold",GameGold * Multiplier + m_Gold);
                AddGold();
                if (GameEntry.Setting.GetBool("Player.SoundEffect"))
                {
                    TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(13);
                    PlayUISound(audio.AudioName);
                }
            }
            // The report is sent for every result, including failed or skipped ads.
            RewardAdParam param = new RewardAdParam();
            param.adPoint = 20001;
            param.sceneId = 10007;
            param.videoId = 1;
            param.isFetchOk = code > 0 ? 1 : 0;
            param.isPlayOk = code == 2 ? 1 : 0;
            AdManager.Instance.SendShowRewardAdEvent(param);
        }

        public void Leave()
        {
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(13);
                PlayUISound(audio.AudioName);
            }
            OpenWard = false;
            IsVideo = false;
            GetGold.text = GameGold.ToString();

            LostBtn.GetComponent<Button>().enabled = false;
            VideoBtn.gameObject.SetActive(false);
            // Player.Gold is set rather than added to, so the capped branch's earlier write is not
            // paid twice.
            GameEntry.Setting.SetInt("Player.Gold", m_Gold + GameGold);

            AddGold();
        }

        /// <summary>
        /// No sound plays here. Both callers play the row 13 effect themselves.
        /// </summary>
        public void AddGold()
        {
            Vector2 pos = GoldImg.GetComponent<RectTransform>().anchoredPosition;
            for (int i = 0; i < 20; i++)
            {
                float x = UnityEngine.Random.Range(pos.x - boomWidth, pos.x + boomWidth);
                float y = UnityEngine.Random.Range(pos.y - boomHeight, pos.y + boomHeight);
                Vector2 _targetpos = new Vector2(x, y);

                GameObject item = Instantiate(GoldImg, Content.transform);
                item.GetComponent<RectTransform>().localScale = new Vector3(0.2f, 0.2f, 1);

                Gold gold = new Gold();
                gold.Encity = item;
                gold.Encity.SetActive(false);
                gold.Targetpos = _targetpos;
                Golds.Add(gold);
            }

            StartCoroutine(GoldEff());
        }

        private IEnumerator GoldEff()
        {
            yield return StartCoroutine(GoldBurst());
            // The end value is the Player.Gold just saved by Leave or VideoGet.
            yield return StartCoroutine(GoldCountUp(GoldText.GetComponent<Text>(), m_Gold, GameEntry.Setting.GetInt("Player.Gold"), 1.5f));
            yield return StartCoroutine(GoldFlyToCounter());// 主槽金币
        }

        private IEnumerator GoldBurst()
        {
            s = DOTween.Sequence();
            for (int i = 0; i < Golds.Count; i++)
            {
                Golds[i].Encity.SetActive(true);
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>()
                    .DOAnchorPos(Golds[i].Targetpos, boomFly + i * UnityEngine.Random.Range(0f, boomDelay)).SetEase(Ease.OutExpo));
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), boomFly / 4)
                    .SetEase(Ease.OutExpo));
            }
            yield return new WaitForSeconds(boomFly + (Golds.Count - 1) * boomDelay);
        }
        private IEnumerator GoldFlyToCounter()
        {
            s = DOTween.Sequence();
            flyDelayTotal = 0;
            for (int i = 0; i < Golds.Count; i++)
            {
                Golds[i].Encity.SetActive(true);
                Golds[i].Encity.transform.SetParent(FinalFa.transform);
                flyDelayTotal += UnityEngine.Random.Range(0f, flyDelay);
                flyTime = goldFly - UnityEngine.Random.Range(0f, .25f);

                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>()
                    .DOAnchorPos(FinalFa.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition,
                        flyTime).SetEase(Ease.OutExpo));

                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 1), flyTime)
                    .SetEase(Ease.OutExpo));

                // Each coin fades over its last flyDelay seconds, ending as it reaches the Icon.
                s.Insert(flyTime + flyDelayTotal - flyDelay, Golds[i].Encity.GetComponent<Image>().DOFade(0, flyDelay));
            }
            // Every flyTime is at most goldFly, so this wait covers the last coin before the coins
            // are destroyed.
            yield return new WaitForSeconds(goldFly + flyDelayTotal);
            for (int i = 0; i < Golds.Count; i++)
            {
                Destroy(Golds[i].Encity.gameObject);
            }
            Golds.Clear();
        }
        private IEnumerator GoldCountUp(Text coinText, int startValue, int endValue, float spaceTime)
        {
            DOTween.To((value) =>
            {
                coinText.text = Mathf.Floor(value).ToString();
            }, startValue, endValue, spaceTime).OnComplete(Leave1);
            yield return null;
        }

        public void Leave1()
        {
            // The stored time is removed once the reward has been paid.
            GameEntry.Setting.RemoveSetting("Player.Outline");
            Close(true,false);
        }
    }
}
