// Stand-in for DOTween (DG.Tweening), the tween library: only Transform.DOScale(end, duration) and
// Tweener.Kill. The scale goes from where it is to end, frame by frame, on a hidden GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal bool killed;

        public void Kill() => killed = true;
    }

    public static class ShortcutExtensions
    {
        static TweenRunner _runner;

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            if (_runner == null)
            {
                _runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            var tween = new Tweener { target = target, from = target.localScale, to = Vector3.one * endValue, duration = duration };
            _runner.tweens.Add(tween);
            return tween;
        }
    }

    class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tweener> tweens = new List<Tweener>();

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.killed)
                {
                    tween.elapsed += Time.deltaTime;
                    // The scale moves linearly here; DOTween's default ease is OutQuad, so a real
                    // DOScale changes fastest at the start.
                    tween.target.localScale = tween.from + (tween.to - tween.from) * System.Math.Min(1, tween.elapsed / tween.duration);
                }
                if (tween.killed || tween.elapsed >= tween.duration)
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
