using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pulses its object's scale up and back; StopAndReset ends the pulse at the original scale.
/// </summary>
public class PulseAnimation : MonoBehaviour
{
	[SerializeField]
	private float m_scale = 1.2f;

	[SerializeField]
	private float m_duration = 0.3f;

	private Vector3 m_originalScale = Vector3.one;
	private Tween m_tween;

	private void Awake()
	{
		m_originalScale = transform.localScale;
	}

	public void Play()
	{
		StopAndReset();
		m_tween = transform.DOScale(m_originalScale * m_scale, m_duration / 2f).SetLoops(2, LoopType.Yoyo);
	}

	public void StopAndReset()
	{
		if (m_tween != null)
		{
			m_tween.Kill();
			m_tween = null;
		}
		transform.localScale = m_originalScale;
	}
}
