// Stand-in for DOTween (DG.Tweening): real tweens of a transform's position, local position and scale,
// eased, advanced once a frame by the player loop.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening;

public enum Ease { OutCubic, InCubic }

public class Tweener
{
    /// <summary>
    /// When unset, the ease is OutCubic here, while DOTween's default ease is OutQuad.
    /// </summary>
    internal Ease _ease;
    internal Task _completion;

    public Tweener SetEase(Ease ease)
    {
        _ease = ease;
        return this;
    }

    public Task AsyncWaitForCompletion() => _completion;
}

public static class ShortcutExtensions
{
    public static Tweener DOMove(this Transform t, Vector3 to, float duration) => To(t.position, to, duration, v => t.position = v);
    public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) => To(t.localPosition, to, duration, v => t.localPosition = v);
    public static Tweener DOScale(this Transform t, Vector3 to, float duration) => To(t.localScale, to, duration, v => t.localScale = v);

    static Tweener To(Vector3 from, Vector3 to, float duration, Action<Vector3> set)
    {
        var tween = new Tweener();
        float elapsed = 0;
        tween._completion = PlayerLoop.Until(() =>
        {
            float k = Math.Min(1, (elapsed += Time.deltaTime) / duration);
            float eased = tween._ease == Ease.InCubic ? k * k * k : 1 - (1 - k) * (1 - k) * (1 - k);
            set(from + (to - from) * eased);
            return k >= 1;
        });
        return tween;
    }
}
