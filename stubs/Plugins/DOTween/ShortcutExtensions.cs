// Stand-in for DOTween's shortcut extensions (DG.Tweening): DOMove, DOScale, DOFade ... on the engine types the game
// tweens. Each tween has its receiver as target, so DOTween.Kill(receiver) finds it.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcut tween extensions, each passing DOTween.Make a getter, a setter, the end value, the
    /// duration and its receiver as target, with single-axis and alpha variants changing one
    /// component of the current value.
    /// </summary>
    public static class ShortcutExtensions
    {
        // Transform

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => DOTween.Make(() => t.position, v => t.position = v, endValue, duration, t);

        /// <summary>
        /// DOTween's DOMoveX and DOMoveY take an optional snapping argument; these versions take
        /// none and never snap.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Axis(t, false, 0, endValue, duration, false);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Axis(t, false, 1, endValue, duration, false);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => DOTween.Make(() => t.localPosition, v => t.localPosition = v, endValue, duration, t);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, true, 0, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, true, 1, endValue, duration, snapping);
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration) => Axis(t, true, 2, endValue, duration, false);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => DOTween.Make(() => t.localScale, v => t.localScale = v, endValue, duration, t);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => DOTween.Make(() => t.localScale.y, y => { Vector3 s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration, t);

        /// <summary>
        /// DOTween's DORotate takes an optional RotateMode; this version has no mode argument and
        /// always turns each angle the shortest way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            var tween = DOTween.Make(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, t);
            tween.adjustEnd = ShortestWay;
            return tween;
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            var tween = DOTween.Make(() => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, t);
            tween.adjustEnd = ShortestWay;
            return tween;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // RectTransform

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
            => DOTween.Make(() => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, t);

        // Alpha and colour

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Make(() => target.alpha, a => target.alpha = a, endValue, duration, target);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => DOTween.Make(() => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, target);

        public static Tweener DOFade(this Text target, float endValue, float duration)
            => DOTween.Make(() => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, target);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.Make(() => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, target);

        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => DOTween.Make(() => target.color, c => target.color = c, endValue, duration, target);

        // Material

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => DOTween.Make(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, target);

        static Tweener Axis(Transform t, bool local, int axis, float endValue, float duration, bool snapping)
        {
            return DOTween.Make(() => (local ? t.localPosition : t.position)[axis], value =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                p[axis] = snapping ? Mathf.Round(value) : value;
                if (local) t.localPosition = p; else t.position = p;
            }, endValue, duration, t);
        }

        static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        // Each angle turns by at most 180 degrees, as DOTween's default rotate mode does.
        static Vector3 ShortestWay(Vector3 start, Vector3 end)
        {
            Vector3 d = end - start;
            for (int i = 0; i < 3; i++) d[i] = Mathf.Repeat(d[i] + 180f, 360f) - 180f;
            return start + d;
        }
    }
}
