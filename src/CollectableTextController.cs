/*
 * Shows the player's stamp count in a UI Text, reloading it from player progress each time the
 * component is enabled. AddCachedStampAndUpdate raises only the local copy, which the next reload
 * replaces.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CollectableTextController : MonoBehaviour
{
	[SerializeField]
	private Text m_collectableText;

	private int m_cachedStampsAmount;

	private void Awake()
	{
	}

	private void OnEnable()
	{
		UpdateStampsFromProgress();
	}

	public void UpdateStampsFromProgress()
	{
		m_cachedStampsAmount = Fenlera.Singleton<UserProperties>.Instance.playerProgress.stamps;
		UpdateText();
	}

	public void AddCachedStampAndUpdate()
	{
		m_cachedStampsAmount++;
		UpdateText();
	}

	private void UpdateText()
	{
		m_collectableText.text = m_cachedStampsAmount.ToString();
	}
}
