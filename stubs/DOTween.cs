// Stand-in for the DOTween plugin (DG.Tweening): only DOMoveY, which moves y in a straight line over the engine's frames.
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        Transform target;
        float from, to, duration, elapsed;

        /// <summary>
        /// The returned Tweener has no ease, delay, loop or callback settings, which DOTween's
        /// Tweener offers.
        /// </summary>
        internal static Tweener MoveY(Transform target, float endValue, float duration)
        {
            var tween = new Tweener { target = target, from = target.position.y, to = endValue, duration = duration };
            running.Add(tween);
            return tween;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                tween.elapsed = Math.Min(tween.elapsed + deltaTime, tween.duration);
                if (tween.target != null)
                {
                    var p = tween.target.position;
                    p.y = tween.from + (tween.to - tween.from) * tween.elapsed / tween.duration;
                    tween.target.position = p;
                }
                if (tween.target == null || tween.elapsed >= tween.duration)
                {
                    running.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => Tweener.MoveY(target, endValue, duration);
    }
}
