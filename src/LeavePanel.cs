/*
 * Confirmation panel with two choices. Yes closes this panel and then tells the UIFightForm found
 * in the scene to close its interface. No only closes this panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoNix
{

    public class LeavePanel : UGuiForm
    {
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            DoFadeAction(0);
            gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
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
        public void Yes ()
        {
            Close(true,false);
            // FindObjectOfType returns null when no active UIFightForm exists, and the next line
            // would then throw.
            UIFightForm form = FindObjectOfType<UIFightForm>();
            form.CloseInterface();
        }

        public void No()
        {
            Close(true, false);
        }
    }

}
