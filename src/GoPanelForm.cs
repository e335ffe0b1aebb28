/*
 * Runs the start-of-game panel. On opening it resets its visuals, plays a sound effect if sound
 * effects are on, and stops loaded sounds with a 0.5 s fade. It also schedules looping music 1.5 s
 * later. On the first update after opening it fires a GameStartEventArgs event and shows Clouds,
 * then closes itself about two seconds later through Leave. OnClose and Leave both stop
 * StartBattleMusic, so music that is still waiting is never started for a closed panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoNix
{
    public class GoPanelForm : UGuiForm
    {
        public Image Go;
        public GameObject Clouds;
        private float time;
        private bool StartPending;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(0);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            Go.transform.parent.gameObject.SetActive(false);
            Go.gameObject.SetActive(false);
            Go.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            // Set here so the first OnUpdate after opening runs FireGameStart exactly once; OnUpdate
            // clears it afterwards.
            StartPending = true;
            Clouds.SetActive(false);
            (GameEntry.Procedure.CurrentProcedure as ProcedureMain).GetGame().isChangeBgMusic = true;
            if (GameEntry.Setting.GetBool("Player.SoundEffect"))
            {
                TBAudio audio = GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(10);
                PlayUISound(audio.AudioName);
            }

            GameEntry.Sound.StopAllLoadedSounds(.5f);
            // The coroutine is started by its name because Leave stops it with
            // StopCoroutine(string). That overload only stops coroutines that were started through
            // the string overload.
            StartCoroutine("StartBattleMusic");
        }

        private IEnumerator StartBattleMusic()
        {
            // This waits 1.5 s of scaled time, which is 1 s after the 0.5 s fade-out of the loaded
            // sounds has ended.
            yield return new WaitForSeconds(1.5f);
            if (GameEntry.Setting.GetBool("Player.Music"))
            {
                GameFramework.Sound.PlaySoundParams _soundParams = GameFramework.Sound.PlaySoundParams.Create();
                _soundParams.Loop = true;
                _soundParams.FadeInSeconds = 1f;
                string music = AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(15).AudioName);
                GameEntry.Sound.PlaySound(music, "Scene", _soundParams);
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

            if (StartPending)
            {
                FireGameStart();
                StartPending = false;
            }
        }

        public void Leave()
        {
            // If the panel leaves within 1.5 s of opening, this stop means no music is started.
            StopCoroutine("StartBattleMusic");
            Close(true,false);
        }

        private IEnumerator PLayCloud()
        {
            // FireGameStart starts this coroutine, so the panel closes about two seconds after the
            // game-start event.
            yield return new WaitForSeconds(2f);
            Leave();
        }

        private IEnumerator DelayClose()
        {
            yield return new WaitForSeconds(5);
            Close(true,false);
        }

        private void FireGameStart()
        {
            GameEntry.Event.Fire(this, GameStartEventArgs.Create());
            Clouds.SetActive(true);
            StartCoroutine(PLayCloud());
        }
    }
}
