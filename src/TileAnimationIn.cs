/*
 * Pops a tile in from zero scale to the scale given to Init, with an ease-out after an optional
 * delay, and resets its image colour.
 */
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class TileAnimationIn : MonoBehaviour
{
    [SerializeField]float m_animateInDuration = 0.4f;

    Image image;

    Color tileColorDefault;

    float origScale;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    public void Init(Color defaultColor, float scale)
    {
        tileColorDefault = defaultColor;
        origScale = scale;
    }

    public void Play(float delay)
    {
        // Running tweens are killed first, so a replay restarts cleanly. Init must be called
        // before Play, or the target scale is 0.
        transform.DOKill();

        transform.localScale = Vector3.zero;
        transform.DOScale(origScale, m_animateInDuration).SetDelay(delay).SetEase(Ease.OutExpo);

        image.DOKill();
        image.color = tileColorDefault;
    }
}
