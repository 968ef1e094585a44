// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on engine objects that the game calls. Each tween's
// target is the object the shortcut was called on (what DOKill and DOTween.Kill find it by); its start value is
// read when its delay has passed.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return TweenManager.Make(target, duration, () => from = target.position,
                p => target.position = Lerp(from, endValue, p));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            Value(target, duration, () => target.position.x, endValue, x => target.position = new Vector3(x, target.position.y, target.position.z));

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Value(target, duration, () => target.position.y, endValue, x => target.position = new Vector3(target.position.x, x, target.position.z));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return TweenManager.Make(target, duration, () => from = target.localPosition,
                p => target.localPosition = Lerp(from, endValue, p));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Value(target, duration, () => target.localPosition.y, endValue, x => target.localPosition = new Vector3(target.localPosition.x, x, target.localPosition.z));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return TweenManager.Make(target, duration, () => from = target.localScale,
                p => target.localScale = Lerp(from, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Value(target, duration, () => target.localScale.y, endValue, x => target.localScale = new Vector3(target.localScale.x, x, target.localScale.z));

        // Rotates each axis the short way round to the given euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, by = default;
            return TweenManager.Make(target, duration, () => { from = target.eulerAngles; by = AngleDeltas(from, endValue); },
                p => target.eulerAngles = Lerp(from, from + by, p));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, by = default;
            return TweenManager.Make(target, duration, () => { from = target.localEulerAngles; by = AngleDeltas(from, endValue); },
                p => target.localEulerAngles = Lerp(from, from + by, p));
        }

        // Shakes the local position randomly around where it started (x and y), and puts it back at the end.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // In this stub, as in the other two DOShakePosition overloads, randomness is ignored
            // and each axis gets its own random offset, unlike DOTween, which uses randomness to
            // vary the direction of each shake step.
            return Shake(target, target, duration, new Vector3(strength, strength, 0f), vibrato, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, target, duration, strength, vibrato, snapping, fadeOut);
        }

        // Camera

        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, target.transform, duration, new Vector3(strength, strength, 0f), vibrato, false, fadeOut);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return TweenManager.Make(target, duration, () => from = target.anchoredPosition, p =>
                target.anchoredPosition = new Vector2(TweenManager.Lerp(from.x, endValue.x, p), TweenManager.Lerp(from.y, endValue.y, p)));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            Value(target, duration, () => target.anchoredPosition.x, endValue, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y));

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Value(target, duration, () => target.anchoredPosition.y, endValue, x => target.anchoredPosition = new Vector2(target.anchoredPosition.x, x));

        // Colours, alpha and light

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Value(target, duration, () => target.alpha, endValue, x => target.alpha = x);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Value(target, duration, () => target.color.a, endValue, x => target.color = new Color(target.color.r, target.color.g, target.color.b, x));

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = default;
            return TweenManager.Make(target, duration, () => from = target.color, p => target.color = new Color(
                TweenManager.Lerp(from.r, endValue.r, p), TweenManager.Lerp(from.g, endValue.g, p),
                TweenManager.Lerp(from.b, endValue.b, p), TweenManager.Lerp(from.a, endValue.a, p)));
        }

        public static Tweener DOIntensity(this Light target, float endValue, float duration) =>
            Value(target, duration, () => target.intensity, endValue, x => target.intensity = x);

        // Kill

        // Kills the tweens whose target is this component (completing them first if asked); returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        // Helpers

        static Tweener Shake(object target, Transform transform, float duration, Vector3 strength, int vibrato,
            bool snapping, bool fadeOut)
        {
            Vector3 from = default, offset = default;
            int step = -1;
            return TweenManager.Make(target, duration, () => from = transform.localPosition, p =>
            {
                if (p >= 1f) { transform.localPosition = from; return; }
                // a new random offset vibrato times a second, smaller towards the end when fading out
                int s = (int)(p * duration * vibrato);
                if (s != step)
                {
                    step = s;
                    float k = fadeOut ? 1f - p : 1f;
                    offset = new Vector3(RandomIn(strength.x) * k, RandomIn(strength.y) * k, RandomIn(strength.z) * k);
                }
                Vector3 v = from + offset;
                if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
                transform.localPosition = v;
            });
        }

        // A tween of one value from where it is when the delay has passed to endValue.
        static Tweener Value(object target, float duration, Func<float> get, float endValue, Action<float> set)
        {
            float from = 0f;
            return TweenManager.Make(target, duration, () => from = get(), p => set(TweenManager.Lerp(from, endValue, p)));
        }

        static float RandomIn(float range) => (float)(random.NextDouble() * 2.0 - 1.0) * range;

        static Vector3 Lerp(Vector3 from, Vector3 to, float p)
        {
            return new Vector3(TweenManager.Lerp(from.x, to.x, p), TweenManager.Lerp(from.y, to.y, p), TweenManager.Lerp(from.z, to.z, p));
        }

        static Vector3 AngleDeltas(Vector3 from, Vector3 to)
        {
            return new Vector3(AngleDelta(from.x, to.x), AngleDelta(from.y, to.y), AngleDelta(from.z, to.z));
        }

        // The signed difference between two angles, between -180 and 180.
        static float AngleDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }
}
