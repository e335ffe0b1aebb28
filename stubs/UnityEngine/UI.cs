// Stand-in for Unity (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, CanvasGroup): widgets keep their state, nothing is drawn; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Runtime listeners are not copied by Instantiate (as in Unity): the copy gets an empty event.
    public abstract class UnityEventBase : ICopiedOnInstantiate
    {
        object ICopiedOnInstantiate.CopyForInstantiate() => Activator.CreateInstance(GetType());
        internal abstract int ListenerCount { get; }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
        internal override int ListenerCount => m_Calls.Count;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class PointerEventData
    {
        public Vector2 position;
        /// <summary>
        /// The event system argument is ignored, and the data carries only a position.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }
    public class EventSystem : UIBehaviour { }
    public interface IEventSystemHandler { }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : UIBehaviour
    {
        float m_Value;
        /// <summary>
        /// Clamped to 0..1 with no minValue or maxValue, whereas Unity clamps to the slider's own
        /// settable range.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class InputField : UIBehaviour
    {
        public string text = "";
    }
}
