/*
 * Slides its transform in and out horizontally with DOTween, easing in-out over duration with an
 * optional delay, and runs the callback when the tween completes. Show and Hide both treat the
 * first local position they see as the on-screen spot.
 */
using UnityEngine;
using Fenlera;
using DG.Tweening;
using System;


public class CandyCaneActivator : CustomActivator
{
    [SerializeField] private RectTransform topRect;
    [SerializeField] private float duration = 0.4f;
    /// <summary>
    /// Zero marks that no position is stored yet; the first Show or Hide copies the current local
    /// position into it.
    /// </summary>
    private Vector2 onScreenPosition = Vector2.zero;

    public override void Hide(float? delay, Action callback)
    {
        if(onScreenPosition == Vector2.zero)
        {
            onScreenPosition = transform.localPosition;
        }

        // The off-screen x adds topRect's scaled width plus 1.1 times this rect's width: a
        // 200-wide topRect at scale 1 and a 100-wide rect move it 310 units right.
        Tween tween = transform.DOLocalMove(new Vector2(onScreenPosition.x + (topRect.sizeDelta.x * topRect.localScale.x + ((RectTransform)transform).sizeDelta.x * 1.1f),
                                             onScreenPosition.y), duration).SetEase(Ease.InOutSine);
        if(delay.HasValue)
        {
            tween.SetDelay(delay.Value);
        }
        tween.OnComplete(() =>
            {
                if(callback != null)
                {
                    callback();
                }
            });
    }

    public override void Show(float? delay, Action callback)
    {
        if(onScreenPosition == Vector2.zero)
        {
            onScreenPosition = transform.localPosition;
        }

        Tween tween = transform.DOLocalMove(onScreenPosition, duration).SetEase(Ease.InOutSine);
        if(delay.HasValue)
        {
            tween.SetDelay(delay.Value);
        }
        tween.OnComplete(() =>
            {
                if(callback != null)
                {
                    callback();
                }
            });
    }
}
