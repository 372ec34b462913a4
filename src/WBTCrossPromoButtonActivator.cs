/*
 * Animates the cross-promotion button in and out with DOTween. Show scales it from zero to full
 * size in 0.5 s with an overshoot ease. Hide shrinks it to zero in 0.3 s and then deactivates the
 * GameObject. Each method invokes the optional callback when its tween completes.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Fenlera;
using DG.Tweening;

public class WBTCrossPromoButtonActivator : CustomActivator
{
    public override void Show(float? delay, System.Action callback = null)
    {
        // Killing tweens on the transform first stops an unfinished Show or Hide from fighting the
        // new one. A killed Hide never runs its deactivation or callback.
        DOTween.Kill(transform);
        transform.localScale = Vector3.zero;

        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            if (callback != null)
                callback();
        });
    }
    public override void Hide(float? delay, System.Action callback = null)
    {
        DOTween.Kill(transform);

        transform.DOScale(0f, 0.3f).SetEase(Ease.InExpo).OnComplete(delegate
        {
            gameObject.SetActive(false);

            if (callback != null)
                callback();
        });
    }
}
