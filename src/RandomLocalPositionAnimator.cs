/*
 * Makes an object wander around its starting local position with DOTween. Each pass of an endless
 * coroutine picks a random offset and duration, tilts the object from plus or minus 30 degrees
 * back to its rest rotation while it moves, waits a short random pause, then restores upright
 * rotation. The start position is captured once in Awake, so offsets are always measured from it
 * and never drift. The loop starts on every enable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class RandomLocalPositionAnimator : MonoBehaviour {

    Vector3 m_originalPosition;
    [SerializeField] float m_minRadius = 100f;
    [SerializeField] float m_maxRadius = 100f;

    [SerializeField] float m_minAnimationTime = 1f;
    [SerializeField] float m_maxAnimationTime = 3f;

    [SerializeField] Ease m_ease = Ease.OutExpo;

    private void Awake()
    {
        m_originalPosition = transform.localPosition;
    }

    void OnEnable() 
    {
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        while(true)
        {
            // The radius is drawn fresh each pass, between the min and max radius.
            Vector3 newLocalPosition = GetRandomPositionWithinRadius(UnityEngine.Random.Range(m_minRadius, m_maxRadius));
            float animationTime = UnityEngine.Random.Range(m_minAnimationTime, m_maxAnimationTime);
            // The tilt leans against the move: a move to the right (positive x change) starts at
            // -30 degrees, any other move at +30.
            float startRotationZ = ((newLocalPosition.x - transform.localPosition.x) > 0f) ? -30f : 30f;
            // From() runs the tween from the tilt back to the current rotation, finishing in 80%
            // of the move time, while the move tween below is awaited.
            transform.DOLocalRotate(new Vector3(0f, 0f, startRotationZ), animationTime * 0.8f, RotateMode.Fast).From().SetEase(m_ease);
            yield return transform.DOLocalMove(newLocalPosition, animationTime).SetEase(m_ease).WaitForCompletion();
            yield return new WaitForSeconds(Random.Range(0.2f, 1f));
            // Resetting to identity here makes the next From() tween end upright.
            transform.localRotation = Quaternion.identity;
        }
    }

    private Vector3 GetRandomPositionWithinRadius(float radius) 
    {
        // Each axis gets its own offset, so points fall in a square, not a circle; radius 100
        // gives x and y within 100 of the start.
        float x = m_originalPosition.x + UnityEngine.Random.Range(-radius, radius);
        float y = m_originalPosition.y + UnityEngine.Random.Range(-radius, radius);
        return new Vector3(x, y, m_originalPosition.z);
    }
}
