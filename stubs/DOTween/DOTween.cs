// Stand-in for DOTween (DG.Tweening): a tween moves its value over its duration in the
// stand-in's time (OutQuad, DOTween's default ease), then sets the end value and calls OnComplete.
// Tweens run from a "[DOTween]" object kept across scenes, as DOTween's own does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void DOSetter<in T>(T value);

    public class Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;
        internal float duration;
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
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            elapsed += deltaTime;
            float t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            apply(t * (2 - t));
            if (t >= 1)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween
    {
        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public void Kill()
        {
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
    }
}
