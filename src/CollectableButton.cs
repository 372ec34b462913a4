/*
 * Button behaviour that opens an alert showing the player's collectable progress and rank when
 * tapped, and plays a particle, pulse and squash-and-stretch effect on its icon when
 * ShowCollectEffect is called. The progress data is built fresh on each click from the challenge
 * and campaign singletons.
 */
using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class CollectableButton : MonoBehaviour 
{
	[SerializeField] AlertViewNew m_collectableStatusAlertPrefab;
	[SerializeField] ParticleSystem m_collectParticleSystem;
	[SerializeField] PulseAnimation m_collectPulseAnimation;
	[SerializeField] CollectableTextController m_collectableTextController;
	[SerializeField] Image m_icon;
	Button m_button;

	void Awake()
	{
		// Fetched in Awake so the button is already set when Start attaches the click listener.
		m_button = GetComponent<Button>();
	}

	void Start()
	{
		m_button.onClick.AddListener(OnClick);
	}

	public CollectableTextController TextController
	{
		get { return m_collectableTextController; }
	}

	void OnClick()
	{
		int currentCollectableCount = Singleton<ChallengeManager>.Instance.CurrentStamps();
		
		var data = new CampaignCollectableProgressData();
		
		data.CurrentCollectableCount = currentCollectableCount;
		data.CurrentRank = Singleton<CampaignManager>.Instance.GetRank(currentCollectableCount);
		data.titleText = Singleton<CampaignManager>.Instance.GetLocalizedString("campaign_progress_alert_title", true);
		// A count of exactly 1 uses the singular body text; any other count, including 0, is
		// formatted into the plural template.
		data.bodyText = currentCollectableCount == 1 ? Singleton<CampaignManager>.Instance.GetLocalizedString("campaign_progress_alert_body_one", true) : string.Format(Singleton<CampaignManager>.Instance.GetLocalizedString("campaign_progress_alert_body", true), currentCollectableCount);
		
		Singleton<AlertViewManagerNew>.Instance.Show (m_collectableStatusAlertPrefab, data);
	}

	public void ShowCollectEffect()
	{
		m_collectParticleSystem.Emit(20);
		m_collectPulseAnimation.Play();

		// Killing any running tween and resetting the scale first keeps repeated calls from
		// stacking. From() then animates from the squashed scale back to 1 over one second.
		m_icon.transform.DOKill();
		m_icon.transform.localScale = Vector3.one;
		m_icon.transform.DOScale(new Vector3(1.3f, 0.6f, 1), 1.0f).From().SetEase(Ease.OutElastic);
	}
}
