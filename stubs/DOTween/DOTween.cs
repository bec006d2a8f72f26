// Stand-in for DOTween (DG.Tweening): a tween waits its delay, then moves its value over its
// duration in the stand-in's time (OutQuad, DOTween's default ease, unless another is set), for
// its loops (a yoyo loop goes back), then sets the end value and calls OnComplete.
// Tweens run from a "[DOTween]" object kept across scenes, as DOTween's own does.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases are declared here, and Eased treats every value but Linear as OutQuad;
    /// DOTween declares many more.
    /// </summary>
    public enum Ease
    {
        Linear = 1,
        OutQuad = 6
    }

    /// <summary>
    /// DOTween also has Incremental, which is missing here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only Fast is declared here; DOTween also offers FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast
    }

    public class Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        float elapsed;
        bool started;
        internal bool complete;

        internal void Tick(float deltaTime)
        {
            if (target is object && target == null)
            {
                complete = true;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
                return;
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            int totalLoops = Math.Max(loops, 1);
            float run = elapsed - delay;
            int index = duration <= 0 ? totalLoops - 1 : (int)(run / duration);
            bool finished = duration <= 0 || (loops >= 0 && index >= totalLoops);
            float fraction = 1;
            if (finished)
                index = totalLoops - 1;
            else
                fraction = (run - index * duration) / duration;
            bool backwards = loopType == LoopType.Yoyo && index % 2 == 1;
            apply(Eased(backwards ? 1 - fraction : fraction));
            if (finished)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }

        float Eased(float t)
        {
            return ease == Ease.Linear ? t : t * (2 - t);
        }

        /// <summary>Sets the end value (of the last loop) and calls OnComplete.</summary>
        internal void Finish()
        {
            if (complete)
                return;
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            elapsed = delay + duration * Math.Max(loops, 1);
            loops = Math.Max(loops, 1);
            Tick(0);
        }
    }

    public class Tweener : Tween
    {
        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public void Kill()
        {
            // DOTween's Kill takes a complete flag that, when true, first sets the end value and
            // calls OnComplete; here there is no such flag, so a kill always stops where the tween
            // is.
            complete = true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static DOTweenComponent ticker;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (ticker == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                running.Clear();
                ticker = go.AddComponent<DOTweenComponent>();
            }
            running.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                try
                {
                    tween.Tick(deltaTime);
                }
                catch (Exception e)
                {
                    tween.complete = true;
                    Engine.LogException(e);
                }
            }
            running.RemoveAll(t => t.complete);
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener { duration = duration, apply = t => setter(startValue + (endValue - startValue) * t) });
        }

        /// <summary>Moves the alpha of the colour the getter gives (read when the tween starts) to endValue.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            Color startValue = default(Color);
            Tweener tween = new Tweener { duration = duration };
            tween.begin = () => startValue = getter();
            tween.apply = t => setter(new Color(startValue.r, startValue.g, startValue.b, startValue.a + (endValue - startValue.a) * t));
            return Add(tween);
        }

        /// <summary>Stops every running tween; with complete, each first takes its end value and calls OnComplete.</summary>
        public static int KillAll(bool complete = false)
        {
            Tween[] killed = running.ToArray();
            foreach (Tween tween in killed)
            {
                if (complete)
                    tween.Finish();
                tween.complete = true;
            }
            running.RemoveAll(t => t.complete);
            return killed.Length;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t)
        {
            return !t.complete;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            Color startValue = default(Color);
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.color;
            tween.apply = t => target.color = Color.Lerp(startValue, endValue, t);
            return DOTween.Add(tween);
        }

        /// <summary>Moves the material's colour ("_Color").</summary>
        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            Color startValue = default(Color);
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.color;
            tween.apply = t => target.color = Color.Lerp(startValue, endValue, t);
            return DOTween.Add(tween);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float startValue = 0;
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.localPosition.x;
            tween.apply = t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(startValue + (endValue - startValue) * t, p.y, p.z);
            };
            return DOTween.Add(tween);
        }

        /// <summary>
        /// snapping is ignored here; in DOTween, true makes the tween snap its values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 startValue = default(Vector3);
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.position;
            tween.apply = t => target.position = startValue + (endValue - startValue) * t;
            return DOTween.Add(tween);
        }

        /// <summary>
        /// snapping is ignored here; in DOTween, true makes the tween snap its values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 startValue = default(Vector3);
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.localPosition;
            tween.apply = t => target.localPosition = startValue + (endValue - startValue) * t;
            return DOTween.Add(tween);
        }

        /// <summary>Turns the local rotation to the Euler angles; Fast takes the shortest way.</summary>
        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            float startValue = 0;
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.localScale.z;
            tween.apply = t =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, s.y, startValue + (endValue - startValue) * t);
            };
            return DOTween.Add(tween);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion startValue = Quaternion.identity;
            Quaternion end = Quaternion.Euler(endValue);
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.localRotation;
            tween.apply = t => target.localRotation = Slerp(startValue, end, t);
            return DOTween.Add(tween);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion startValue = Quaternion.identity;
            Tweener tween = new Tweener { duration = duration, target = target };
            tween.begin = () => startValue = target.rotation;
            tween.apply = t => target.rotation = Slerp(startValue, endValue, t);
            return DOTween.Add(tween);
        }

        /// <summary>The rotation a fraction t of the shortest way from a to b.</summary>
        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1 - t;
                wb = t;
            }
            else
            {
                double angle = Math.Acos(dot);
                double sin = Math.Sin(angle);
                wa = Math.Sin((1 - t) * angle) / sin;
                wb = Math.Sin(t * angle) / sin;
            }
            Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }
    }
}
