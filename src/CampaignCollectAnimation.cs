/*
 * Plays a one-shot reward sequence on a UI overlay: the shade fades in while the icon pops in,
 * shakes and bursts, then a batch of hint items is spawned and flown towards a final position.
 * Animate starts the DoAnimation coroutine, which waits on each tween and then on
 * AnimateCollectableHints before invoking onComplete and destroying this object, so each instance
 * plays only once.
 */
using DG.Tweening;
using Fenlera;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CampaignCollectAnimation : MonoBehaviour
{
    [SerializeField]
    private Image m_shadeImage;
    [SerializeField]
    private Image m_iconImage;
    [SerializeField]
    private PulseAnimation m_pulseAnimation;
    [SerializeField]
    private CollectableItem m_collectableHintPrefab;
    [SerializeField]
    private ParticleSystem m_particleSystem;

    [SerializeField]
    private Transform m_target;

    private int m_hintsAmount = 10;

    //=========================================================================
    private void Awake()
    {
        // The icon starts at zero scale so the later DOScale to one grows it in from nothing; both
        // images stay disabled until DoAnimation enables them.
        m_iconImage.transform.localScale = Vector3.zero;

        m_shadeImage.SetAlpha(0f);
        m_shadeImage.enabled = false;
        m_iconImage.enabled = false;
    }

    //=========================================================================
    public void Animate(Action onComplete)
    {
        // With no target assigned, the hints fly to the world origin.
        Animate(m_target != null ? m_target.position : Vector3.zero, onComplete);
    }

    //=========================================================================
    public void Animate(Vector3 finalPosition, Action onComplete)
    {
        StartCoroutine(DoAnimation(finalPosition, onComplete));
    }

    //=========================================================================
    private IEnumerator DoAnimation(Vector3 finalPosition, Action onComplete)
    {
        m_shadeImage.enabled = true;
        m_iconImage.enabled = true;

        // This fade is not awaited, so the 1 s shade fade runs alongside the 0.7 s icon pop.
        m_shadeImage.DOFade(0.8f, 1f);
        yield return m_iconImage.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.3f);
        yield return m_iconImage.transform.DOShakeScale(0.5f, 0.3f, 30).WaitForCompletion();
        // The final grow and fade are not awaited, so the particles and hints start while the icon
        // is still bursting.
        m_iconImage.transform.DOScale(Vector3.one * 1.5f, 0.7f).SetEase(Ease.OutExpo);
        m_iconImage.DOFade(0f, 0.7f).SetEase(Ease.OutExpo);

        m_particleSystem.Play();
        m_pulseAnimation.Play();

        yield return AnimateCollectableHints(finalPosition);
        
        if (onComplete != null)
        {
            onComplete();
        }

        Destroy(gameObject);
    }

    //=========================================================================
    private IEnumerator AnimateCollectableHints(Vector3 finalPosition)
    {
        // Each hint's completion callback decrements this shared counter; once all 10 hints have
        // reported back it reaches 0 and the wait below ends.
        int activeHints = m_hintsAmount;
        for (int i = 0; i < m_hintsAmount; i++)
        {
            CollectableItem collectableHint = Instantiate(m_collectableHintPrefab);
            collectableHint.name = string.Format("Hint_{0}", i);
            collectableHint.transform.SetParent(transform.parent, false);
            collectableHint.GetComponent<RectTransform>().SetAsLastSibling();

            // Hints scatter within ±150 world units around the origin, because DOMove targets a
            // world position.
            float x = UnityEngine.Random.Range(-150f, +150f);
            float y = UnityEngine.Random.Range(-150f, +150f);
            collectableHint.transform.DOMove(new Vector3(x, y, 0), 0.5f).SetEase(Ease.OutExpo);
            collectableHint.Animate(finalPosition, () => activeHints--);
        }

        // Polls every 0.2 s rather than every frame, and returns only after every hint has called
        // back.
        while (activeHints > 0)
        {
            yield return new WaitForSeconds(0.2f);
        }
    }
}
