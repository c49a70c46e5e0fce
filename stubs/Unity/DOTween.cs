// Stand-in for DOTween (DG.Tweening): every tween reaches its end value at once and completes.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum LoopType { Restart, Yoyo, Incremental }

    public delegate void TweenCallback();

    public abstract class Tween { }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            target.localRotation = mode == RotateMode.LocalAxisAdd ? target.localRotation * Quaternion.Euler(endValue)
                : mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(endValue) * target.localRotation
                : Quaternion.Euler(endValue);
            return new Tweener();
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            target.localScale = endValue;
            return new Tweener();
        }

        public static int DOKill(this Component target, bool complete = false) => 0;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween => t;

        /// <summary>The tween is already complete, so the callback runs at once.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            action?.Invoke();
            return t;
        }
    }
}
