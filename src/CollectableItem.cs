/*
 * Flies a collected item to a target point on a curved path, spinning and shrinking as it goes,
 * then runs the caller's callback and destroys the item.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CollectableItem : MonoBehaviour
{
    public void Animate(Vector3 finalPosition, Action onComplete)
    {
        // The midpoint is pushed sideways by up to 150 units and vertically by up to 50, so each
        // item follows its own arc through the Catmull-Rom path.
        var midPoint = (transform.position + finalPosition) * 0.5f;
        midPoint.x += UnityEngine.Random.Range(-150f, 150f);
        midPoint.y += UnityEngine.Random.Range(-50f, 50f);

        var pathPoints = new Vector3[] { midPoint, finalPosition };

        var delay = UnityEngine.Random.Range(0.2f, 0.7f);
        var duration = 1f;

        transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(30f, -30f)), duration)
                            .SetDelay(delay)
                            .SetEase(Ease.InBack);

        transform.DOScale(Vector3.one * 0.5f, duration)
            .SetDelay(delay)
            .SetEase(Ease.InBack);

        // All three tweens share one delay and one duration, so they end together. Only this tween
        // calls back, and onComplete must not be null.
        transform.DOPath(pathPoints, duration, PathType.CatmullRom, PathMode.Ignore, 5)
                 .SetDelay(delay)
                 .SetEase(Ease.InExpo)
                 .OnComplete(() => {
                                        onComplete();
                                        Destroy(gameObject);
                                   });
    }
}
