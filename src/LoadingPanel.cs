/*
 * Drives a loading bar from LoadingUiEventArgs events. The panel closes itself once both
 * conditions hold: the main UI has reported loaded, and progress has reached 0.9.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoNix
{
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
        }
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The bar starts at 0.1, so it is not empty before the first event arrives.
            pro.value = 0.1f;
            // Subscribed on each open and removed in OnClose, with the latches cleared, so a
            // reopened panel gets progress events and closes itself again.
            mainUiOpen = false;
            proVal = 0;
            isClose = false;
            GameEntry.Event.Subscribe(LoadingUiEventArgs.EventId, SetProVal);
        }

        private void SetProVal(object sender, GameFramework.Event.GameEventArgs args)
        {
            float progress = ((LoadingUiEventArgs)args).Progress;
            // A progress of zero or less keeps the last value. For example, 0.5 followed by 0
            // leaves the bar at 0.5.
            if (progress > 0)
            {
                proVal = progress;
            }
            this.pro.value = proVal;
            if (!mainUiOpen)
            {
                // MainUiLoaded is latched here. Once any event reports true, later false values do
                // not clear it.
                mainUiOpen = ((LoadingUiEventArgs)args).MainUiLoaded;
            }
            // Both conditions are needed. For example, (0.95, not loaded) followed by (0.5,
            // loaded) does not close the panel. isClose makes sure Close runs only once, even if
            // more events arrive.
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
