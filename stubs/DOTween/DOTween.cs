// Stand-in for DOTween (DG.Tweening), the tweening library: tweens, their settings, DOTween.To/ToAlpha/Kill
// and DOVirtual.DelayedCall. Tweens advance once a frame on UnityEngine.Host.OnFrame, by Time.deltaTime
// (or Time.unscaledDeltaTime after SetUpdate(true)). Easing is accepted but every tween runs linearly.
// Tweens outlive scene loads; one whose target object was destroyed stops silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>
    /// Only a subset of DOTween's Ease values exists here.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic,
        InOutQuart,
        InExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic,
        InBack, OutBack,
        OutBounce
    }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    // A running tween: waits its delay, captures its start value, then sets its value at position 0..1
    // of each loop; a Yoyo loop runs backwards every second time.
    public class Tween
    {
        internal readonly object target;
        internal float delay;
        internal readonly float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool unscaledTime;
        internal TweenCallback onComplete;
        internal TweenCallback onStepComplete;
        internal bool killed;

        readonly Action start;
        readonly Action<float> apply;
        float elapsed;
        bool started;
        int loopsDone;

        internal Tween(object target, float duration, Action start, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.start = start;
            this.apply = apply;
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Finish();
            else killed = true;
        }

        internal void Advance(float dt)
        {
            if (TargetDestroyed()) { killed = true; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!Start()) return;

            float time = elapsed - delay;
            if (duration <= 0f) { Finish(); return; }
            int loop = (int)(time / duration);
            while (loopsDone < loop)
            {
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops) { Finish(); return; }
                Call(onStepComplete);
                if (killed) return;
            }
            float position = (time - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1f - position;
            Apply(position);
        }

        // Jumps to the end of the last loop and calls back.
        void Finish()
        {
            if (!Start()) return;
            bool backAtStart = loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
            if (!Apply(backAtStart ? 0f : 1f)) return;
            killed = true;
            Call(onStepComplete);
            Call(onComplete);
        }

        bool Start()
        {
            if (started) return true;
            started = true;
            return start == null || Safely(start);
        }

        bool Apply(float position) => apply == null || Safely(() => apply(position));

        bool TargetDestroyed() => target is UnityEngine.Object obj && obj == null;

        // A target that fails (a destroyed object behind a getter or setter) ends the tween with a warning.
        bool Safely(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                killed = true;
                if (!TargetDestroyed()) Debug.LogWarning("DOTween: a tween's target failed, the tween is killed: " + e.Message);
                return false;
            }
        }

        static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action start, Action<float> apply)
            : base(target, duration, start, apply) { }
    }

    // Every live tween, advanced once a frame after all Updates. Tweens made while the frame's tweens are
    // advanced (from a callback) start on the next frame.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Host.OnFrame += Update;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        static void Update()
        {
            foreach (var tween in tweens.ToArray())
                if (!tween.killed) tween.Advance(tween.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            tweens.RemoveAll(t => t.killed);
        }

        // Kills the tweens of a target, or the tween itself when one is given.
        internal static int Kill(object targetOrTween, bool complete)
        {
            int count = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.killed) continue;
                if (!ReferenceEquals(tween.target, targetOrTween) && !ReferenceEquals(tween, targetOrTween)) continue;
                tween.Kill(complete);
                count++;
            }
            return count;
        }

        internal static Tweener Make(object target, float duration, Action start, Action<float> apply)
        {
            return Add(new Tweener(target, duration, start, apply));
        }

        internal static float Lerp(float from, float to, float position) => from + (to - from) * position;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween => tween; // easing is linear here

        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loopType = loopType;
            return tween.SetLoops(loops);
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        // true: the tween runs on unscaled time, so also while Time.timeScale is 0.
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.unscaledTime = isIndependentUpdate;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Make(null, duration, () => from = getter(),
                p => setter(TweenManager.Lerp(from, endValue, p)));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int from = 0;
            return TweenManager.Make(null, duration, () => from = getter(),
                p => setter((int)Math.Round(TweenManager.Lerp(from, endValue, p))));
        }

        // Tweens only the alpha of a colour, leaving the rest as the getter gives it.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Make(null, duration, () => from = getter().a, p =>
            {
                Color c = getter();
                c.a = TweenManager.Lerp(from, endValue, p);
                setter(c);
            });
        }

        // Kills the tweens whose target is the given object (or the given tween); returns how many.
        public static int Kill(object targetOrId)
        {
            return TweenManager.Kill(targetOrId, false);
        }
    }

    public static class DOVirtual
    {
        // Calls back after the delay; with SetLoops it calls back at the end of every loop.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var tween = new Tween(null, delay, null, null) { onStepComplete = callback, unscaledTime = ignoreTimeScale };
            return TweenManager.Add(tween);
        }
    }
}
