using DG.Tweening;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace PrivoNix
{
    /// <summary>
    /// Base of the game's UI forms: fade-in, UI sounds and closing through the UI component.
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
        private const float FadeTime = 0.3f;
        private CanvasGroup m_CanvasGroup;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_CanvasGroup = gameObject.GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
        }

        /// <summary>
        /// Fades the form in from the given alpha to fully visible.
        /// </summary>
        protected void DoFadeAction(float alpha)
        {
            m_CanvasGroup.alpha = alpha;
            DOTween.To(() => m_CanvasGroup.alpha, a => m_CanvasGroup.alpha = a, 1f, FadeTime);
        }

        protected void PlayUISound(string audioName)
        {
            GameEntry.Sound.PlaySound(AssetUtility.GetUISoundAsset(audioName), "UI");
        }

        public void Close(bool ignoreFade, bool isShutdown)
        {
            GameEntry.UI.CloseUIForm(this);
        }
    }
}
