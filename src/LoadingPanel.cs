using UnityEngine;
using UnityEngine.UI;

namespace PrivoNix
{
    /// <summary>
    /// Loading bar that closes itself once the main UI reports loaded and progress reaches 0.9.
    /// </summary>
    public class LoadingPanel : UGuiForm
    {
        public Slider pro;
        private bool mainUiOpen;
        private float proVal;
        private bool isClose;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            DoFadeAction(0);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            // Subscribed in OnInit but removed in OnClose, so progress events only reach a panel
            // instance that has not yet closed once.
            GameEntry.Event.Subscribe(LoadingUiEventArgs.EventId, SetProVal);
        }
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            pro.value = 0.1f;
        }

        private void SetProVal(object sender, GameFramework.Event.GameEventArgs args)
        {
            float pro = ((LoadingUiEventArgs)args).Progress;
            // A progress of zero or less keeps the last value, so the bar never drops back to zero
            // on such events.
            if (pro > 0)
            {
                proVal = pro;
            }
            this.pro.value = proVal;
            // Latched: once any event reports the main UI loaded, later events cannot clear it.
            if (!mainUiOpen)
            {
                mainUiOpen = ((LoadingUiEventArgs)args).MainUiLoaded;
            }
            // isClose guards against a second Close when more events arrive in the same frame.
            if (mainUiOpen && proVal >= 0.9f && !isClose)
            {
                isClose = true;
                Close(true,false);
            }
        }
        protected override void OnClose(bool isShutdown, object userData)
        {
            GameEntry.Event.Unsubscribe(LoadingUiEventArgs.EventId, SetProVal);
            base.OnClose(isShutdown, userData);
        }
    }
}
