// Small working replacement for the DOTween tweening library: only the members the game calls.
// Tweens advance on UnityEngine.Host.Tick (unscaled time), move linearly from the value at their
// start (taken after SetDelay) to the end value, then run OnComplete. Ease names are accepted; all are linear.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The game imports these two namespaces but uses nothing from them; a namespace only exists in
// another assembly when it holds a type, hence the placeholders.
namespace DG.Tweening.Plugins { internal static class Placeholder { } }
namespace DG.Tweening.Plugins.Options { internal static class Placeholder { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InCubic, InExpo, InOutExpo, OutBounce }

    public enum ScrambleMode { None, Numerals }

    /// <summary>One running tween. begin() is called when the tween starts (after its delay), takes the
    /// start value and returns the setter for progress t in [0, 1].</summary>
    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal bool started, paused, killed;
        internal TweenCallback onComplete;
        internal Func<Action<float>> begin;
        internal Action<float> apply;

        internal void Start()
        {
            if (started) return;
            started = true;
            apply = begin();
        }

        // Jumps to the end value and ends the tween (a destroyed target is left alone).
        internal void Finish()
        {
            if (killed) return;
            if (DOTween.Dead(target)) { killed = true; return; }
            Start();
            apply(1f);
            killed = true;
            if (onComplete != null) onComplete();
        }
    }

    public class Tweener : Tween { }

    /// <summary>Keeps the running tweens and advances them once a frame.</summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;
        static int lastFrame;

        /// <summary>
        /// Init does nothing here. In DOTween it sets up the engine. In this stub, the per-frame
        /// hook is only made when the first tween is added.
        /// </summary>
        public static void Init() { }

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Host.Tick += Update; }
            CheckReset();
            tweens.Add(t);
            return t;
        }

        internal static Tweener Make(object target, float duration, Func<Action<float>> begin)
        {
            return Add(new Tweener { target = target, duration = duration, begin = begin });
        }

        internal static bool Dead(object target)
        {
            return target is UnityEngine.Object o && o == null;
        }

        // Host.Reset starts the frame count over: tweens left from before it are dropped.
        static void CheckReset()
        {
            if (Host.Frames < lastFrame) tweens.Clear();
            lastFrame = Host.Frames;
        }

        /// <summary>
        /// All tweens advance by the unscaled frame time. DOTween tweens follow Time.timeScale by
        /// default unless SetUpdate says otherwise.
        /// </summary>
        static void Update(float dt)
        {
            CheckReset();
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (Dead(t.target)) { t.killed = true; continue; }
                if (t.paused) continue;
                t.elapsed += dt;
                if (t.elapsed < t.delay) continue;
                try
                {
                    t.Start();
                    float run = t.elapsed - t.delay;
                    if (run >= t.duration - 1e-4f) t.Finish();
                    else t.apply(run / t.duration);
                }
                catch (Exception e) { t.killed = true; Engine.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }

        // A tween belongs to target when its target is target itself or lives on that GameObject.
        static bool Matches(Tween t, object target, bool byGameObject)
        {
            if (ReferenceEquals(t.target, target)) return true;
            if (!byGameObject || !(target is GameObject go) || Dead(t.target)) return false;
            return t.target is Component c && c.gameObject == go;
        }

        internal static int Apply(object target, bool byGameObject, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (!t.killed && Matches(t, target, byGameObject)) { action(t); n++; }
            tweens.RemoveAll(t => t.killed);
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return Kill(targetOrId, complete, true);
        }

        // Stops the target's tweens, or with complete jumps them to their end first.
        internal static int Kill(object target, bool complete, bool byGameObject)
        {
            return Apply(target, byGameObject, t => { if (complete) t.Finish(); else t.killed = true; });
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Add(new Tween { delay = delay, begin = () => _ => { }, onComplete = callback });
        }
    }

    /// <summary>Shortcuts and settings, as extension methods.</summary>
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float t) { return a + (b - a) * t; }
        static Vector3 L(Vector3 a, Vector3 b, float t) { return new Vector3(L(a.x, b.x, t), L(a.y, b.y, t), L(a.z, b.z, t)); }
        static Vector2 L(Vector2 a, Vector2 b, float t) { return new Vector2(L(a.x, b.x, t), L(a.y, b.y, t)); }
        static Color L(Color a, Color b, float t) { return new Color(L(a.r, b.r, t), L(a.g, b.g, t), L(a.b, b.b, t), L(a.a, b.a, t)); }
        static Color A(Color c, float a) { c.a = a; return c; }

        /// <summary>
        /// snapping is ignored in every shortcut here. In DOTween, snapping rounds the tweened
        /// values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { Vector3 s = target.position; return t => target.position = L(s, endValue, t); });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { float s = target.position.x; return t => { Vector3 p = target.position; p.x = L(s, endValue, t); target.position = p; }; });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { float s = target.position.y; return t => { Vector3 p = target.position; p.y = L(s, endValue, t); target.position = p; }; });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { Vector3 s = target.localScale; return t => target.localScale = L(s, endValue, t); });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { float s = target.localScale.x; return t => { Vector3 v = target.localScale; v.x = L(s, endValue, t); target.localScale = v; }; });
        }

        // Swings around the start scale with a fading amplitude and ends where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return DOTween.Make(target, duration, () =>
            {
                Vector3 s = target.localScale;
                // elasticity is ignored. In DOTween, elasticity sets how far the punch swings back
                // past the start value.
                return t => target.localScale = t >= 1f ? s : L(s, s + punch * (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)), 1f - t);
            });
        }

        // Deterministic shake (no random numbers, so runs repeat); ends where it started.
        static Tweener Shake(object target, Transform tr, float duration, float strength, int vibrato)
        {
            return DOTween.Make(target, duration, () =>
            {
                Vector3 s = tr.position;
                return t =>
                {
                    if (tr == null) return;
                    double w = t * Math.PI * 2 * Math.Max(1, vibrato), k = strength * (1f - t);
                    tr.position = t >= 1f ? s : new Vector3(s.x + (float)(Math.Sin(w) * k), s.y + (float)(Math.Cos(w) * k), s.z);
                };
            });
        }

        /// <summary>
        /// randomness and fadeOut are ignored. DOTween shakes in random directions within
        /// randomness degrees. With fadeOut false, DOTween keeps full strength to the end instead
        /// of fading it.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, target.transform, duration, strength, vibrato);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, target, duration, strength, vibrato);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { Color s = target.color; return t => target.color = L(s, endValue, t); });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { float s = target.color.a; return t => target.color = A(target.color, L(s, endValue, t)); });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { float s = target.color.a; return t => target.color = A(target.color, L(s, endValue, t)); });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { float s = target.alpha; return t => target.alpha = L(s, endValue, t); });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () => { float s = target.fillAmount; return t => target.fillAmount = L(s, endValue, t); });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { Vector2 s = target.anchoredPosition; return t => target.anchoredPosition = L(s, endValue, t); });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { float s = target.anchoredPosition.x; return t => { Vector2 p = target.anchoredPosition; p.x = L(s, endValue, t); target.anchoredPosition = p; }; });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () => { Vector2 s = target.sizeDelta; return t => target.sizeDelta = L(s, endValue, t); });
        }

        // The text keeps its old value while the tween runs and takes the new one at the end.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // Unlike this stub, DOTween reveals the new text character by character over the
            // duration, scrambled when a scrambleMode is given.
            return DOTween.Make(target, duration, () => t => { if (t >= 1f) target.text = endValue; });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete, false);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.Apply(target, false, t => t.paused = true);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.Apply(target, false, t => t.paused = false);
        }

        public static T Pause<T>(this T t) where T : Tween { t.paused = true; return t; }
        public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// The ease is dropped here. DOTween applies the given ease, and its default ease is
        /// OutQuad, so even tweens that never call SetEase follow a different curve there.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
    }
}
