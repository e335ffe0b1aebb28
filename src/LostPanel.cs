/*
 * Defeat panel. On opening it pays a tenth of the current stage's LevelReward into Player.Gold.
 * AddGold then plays a coin animation in three steps: 20 copies of GoldImg burst out, the gold
 * counter counts up from the old total to the saved one, and the coins fly to the Icon under
 * FinalFa and are destroyed. When the count-up completes, Leave closes the panel and reopens the
 * main UI. AddGold fills the Golds list, and the coroutines run by GoldEff read and clear it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MelneTec;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoNix
{
    public class LostPanel : UGuiForm
    {
        public GameObject GoldImg;
        public GameObject Content;
        public RectTransform FinalPos;
        public GameObject FinalFa;
        public GameObject GoldText;
        public Text GetGold;
        public Button CloseBtn;
        private int m_Gold;
        private int Level;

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
        private List<Gold> Golds;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(0);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            CloseBtn.enabled = true;

            Golds = new List<Gold>();

            m_Gold = GameEntry.Setting.GetInt("Player.Gold");
            GoldText.GetComponent<Text>().text = m_Gold.ToString();

            int  stage = GameEntry.Setting.GetInt("Player.Stage");
            TBLevel level =
                GameEntry.DataTable.GetDataTable<TBLevel>().GetDataRow(stage);
            // Integer division rounds down. For example, a LevelReward of 125 gives 12.
            GameGold = level.LevelReward / 10;
            GetGold.text = GameGold.ToString();

            // The reward is saved on open, before any animation runs, so the count-up's end value
            // already includes it.
            GameEntry.Setting.SetInt("Player.Gold",m_Gold + GameGold);

            // Burst timing: each coin moves in 0.2 s plus up to 0.01 s per index. The fly-in takes
            // up to 0.75 s, with starts staggered by up to 0.035 s each. Coins spread up to ±360
            // horizontally and ±300 vertically around GoldImg.
            boomFly = .2f;
            boomDelay = .01f;
            goldFly = .75f;
            flyDelay = .035f;
            boomWidth = 360;
            boomHeight = 300;

            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                string tweenAudio = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(7).AudioName);
                GameEntry.Sound.PlaySound(tweenAudio, "LongEff");
            }
        }
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            StopAllCoroutines();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public void AddGold()
        {
            // CloseBtn stays disabled for the rest of the animation and is re-enabled on the next
            // OnOpen.
            CloseBtn.enabled = false;
            Vector2 pos = GoldImg.GetComponent<RectTransform>().anchoredPosition;
            // Each of the 20 coins gets a random target inside a 720×600 rectangle centred on
            // GoldImg. Coins start hidden at scale 0.2 and are shown by GoldBurst.
            for (int i = 0; i < 20; i++)
            {
                float x = Random.Range(pos.x - boomWidth, pos.x + boomWidth);
                float y = Random.Range(pos.y - boomHeight, pos.y + boomHeight);
                Vector2 _targetpos = new Vector2(x, y);

                GameObject item = Instantiate(GoldImg, Content.transform);
                item.GetComponent<RectTransform>().localScale = new Vector3(0.2f, 0.2f, 1);

                Gold gold = new Gold();
                gold.Encity = item;
                gold.Encity.SetActive(false);
                gold.Targetpos = _targetpos;
                Golds.Add(gold);
            }

            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(13);
                PlayUISound(audio.AudioName);
            }

            StartCoroutine(GoldEff());
        }
        private IEnumerator GoldEff()
        {
            yield return StartCoroutine(GoldBurst());
            // GoldCountUp returns after one frame, so the 1.5 s count-up runs alongside the
            // fly-in. The fly-in waits at most 0.75 + 20 × 0.035 = 1.45 s, so it normally finishes
            // before Leave closes the panel.
            yield return StartCoroutine(GoldCountUp(GoldText.GetComponent<Text>(),m_Gold,GameEntry.Setting.GetInt("Player.Gold") ,1.5f));
            yield return StartCoroutine(GoldFlyToCounter());// 主槽金币

        }

        private IEnumerator GoldBurst()
        {
            s = DOTween.Sequence();
            for (int i = 0; i < Golds.Count; i++)
            {
                Golds[i].Encity.SetActive(true);
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>()
                    .DOAnchorPos(Golds[i].Targetpos, boomFly + i * Random.Range(0f, boomDelay)).SetEase(Ease.OutExpo));
                s.Insert(0, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), boomFly / 4)
                    .SetEase(Ease.OutExpo));
            }
            // This waits for the longest possible move: 0.2 + 19 × 0.01 = 0.39 s with 20 coins.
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
                // Start delays accumulate, so each coin leaves 0 to 0.035 s after the previous
                // one. Each flight then takes 0.5 to 0.75 s.
                flyDelayTotal += Random.Range(0f, flyDelay);
                flyTime = goldFly - Random.Range(0f, .25f);

                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>()
                    .DOAnchorPos(FinalFa.transform.Find("Icon").GetComponent<RectTransform>().anchoredPosition,
                        flyTime).SetEase(Ease.OutExpo));

                s.Insert(flyDelayTotal, Golds[i].Encity.GetComponent<RectTransform>().DOScale(new Vector3(0.6f, 0.6f, 1), flyTime)
                    .SetEase(Ease.OutExpo));

                // The fade begins flyDelay before the coin's flight ends and lasts flyDelay, so
                // the coin vanishes as it arrives.
                s.Insert(flyTime + flyDelayTotal - flyDelay, Golds[i].Encity.GetComponent<Image>().DOFade(0, flyDelay));
            }
            // Every flyTime is at most goldFly, so this wait covers the last coin's flight and
            // fade.
            yield return new WaitForSeconds(goldFly + flyDelayTotal);
            for (int i = 0; i < Golds.Count; i++)
            {
                Destroy(Golds[i].Encity.gameObject);
            }
            Golds.Clear();
            // When Player.GameCount is a multiple of 5, including 0, a full-screen ad is requested
            // and the Lose ad point is reported.
            if (GameEntry.Setting.GetInt("Player.GameCount") % 5 == 0)
            {
                AdManager.Instance.ShowFullScreenAd("10005", null);
                AdManager.Instance.SendShowFullScreenAdEvent(FullScreenAdPoint.Lose);
            }
            
        }
        
        private IEnumerator GoldCountUp(Text coinText,int startValue, int endValue, float spaceTime)
        {
            DOTween.To((value) =>
            {
                // The tweened value is floored, so the counter only ever shows whole numbers.
                coinText.text = Mathf.Floor(value).ToString();
            }, startValue, endValue, spaceTime).OnComplete(Leave);
            yield return null;
        }

        /// <summary>
        /// Like the other panels' procedure access, this needs the current procedure to be a
        /// ProcedureMain.
        /// </summary>
        public void Leave()
        {
            Close(true,false);
            Game game = (GameEntry.Procedure.CurrentProcedure as ProcedureMain).GetGame();
            game.OpenMainUI(false,true);
            game.ResetCamera();
        }
    }
}
