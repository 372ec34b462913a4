/*
 * Sets up the base message-choice alert, then, when the alert data carries collectable progress,
 * picks the progress image's sprite from the rank. A null rank shows the no-progress sprite.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class CampaignCollectableProgressAlertView : Syreza.MessageChoiceAlertView
{
	[SerializeField]
	private Image m_progressImage;

	[SerializeField]
	private Sprite m_noProgressSprite;

	[SerializeField]
	[Tooltip("The sprites indicating the collectable progress from lowest to highest.")]
	private Sprite[] m_progressSprites;

	public override void Init(AlertViewData alertData)
	{
		base.Init(alertData);

		CampaignCollectableProgressData data = alertData as CampaignCollectableProgressData;
		if (data != null)
		{
			if (!data.CurrentRank.HasValue)
			{
				m_progressImage.sprite = m_noProgressSprite;
            }
			else
			{
				// Ranks past the end of the array clamp to the last sprite. For example, rank 5
				// with 4 sprites uses index 3.
				m_progressImage.sprite = m_progressSprites[Mathf.Min(data.CurrentRank.Value, m_progressSprites.Length-1)];
            }
		}
	}
}
