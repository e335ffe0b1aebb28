// Working replacement for DOTween's shortcuts (DG.Tweening): DO* methods on Unity objects, not the real library.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public static class ShortcutExtensions
{
    static float L(float a, float b, float f) => DOTween.Lerp(a, b, f);

    /// <summary>
    /// Unlike DOTween's DOLocalMoveY, this one takes no snapping argument.
    /// </summary>
    public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
        new Tweener(t, duration, () =>
        {
            float a = t.localPosition.y;
            return f => { var p = t.localPosition; t.localPosition = new Vector3(p.x, L(a, endValue, f), p.z); };
        });

    public static Tweener DOScale(this Transform t, float endValue, float duration) =>
        t.DOScale(new Vector3(endValue, endValue, endValue), duration);

    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
        new Tweener(t, duration, () =>
        {
            var a = t.localScale;
            return f => t.localScale = new Vector3(L(a.x, endValue.x, f), L(a.y, endValue.y, f), L(a.z, endValue.z, f));
        });

    public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
        new Tweener(t, duration, () =>
        {
            var a = t.anchoredPosition;
            return f =>
            {
                var v = new Vector2(L(a.x, endValue.x, f), L(a.y, endValue.y, f));
                t.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
            };
        });

    public static Tweener DOFieldOfView(this Camera c, float endValue, float duration) =>
        new Tweener(c, duration, () => { float a = c.fieldOfView; return f => c.fieldOfView = L(a, endValue, f); });

    public static Tweener DOFade(this Image i, float endValue, float duration) =>
        new Tweener(i, duration, () =>
        {
            float a = i.color.a;
            return f => { var c = i.color; c.a = L(a, endValue, f); i.color = c; };
        });
}
