// Stand-in for DOTween (DG.Tweening): every tween reaches its end value at once and completes.
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public enum RotateMode { LocalAxisAdd }

    public abstract class Tween { }

    public class Tweener : Tween { }

    public static class ShortcutExtensions
    {
        /// <summary>Turns the transform by endValue on its own axes (the only mode the game uses).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            target.localRotation = target.localRotation * Quaternion.Euler(endValue);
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
    }
}
