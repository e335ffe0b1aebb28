/*
 * Main menu form whose start button fires a GameStartEventArgs event through the framework's event
 * system. The listener is attached each time the form opens and removed when it closes.
 */
using GameFramework.DataTable;
using MelneTec;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    public class UIMainForm : UGuiForm
    {
        public Button startBtn;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            startBtn.onClick.AddListener(() =>
            {
                // The form passes itself as sender and does nothing else on click; starting the
                // game is left to the event's handlers.
                GameEntry.Event.Fire(this, GameStartEventArgs.Create());

            });
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // OnOpen adds the listener again, so a reopened form fires once per click.
            startBtn.onClick.RemoveAllListeners();
        }
    }
}
