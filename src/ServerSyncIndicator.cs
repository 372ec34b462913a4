/*
 * Shows a preloader object only while an internet connection is present. Awake hides it, and Hide
 * always turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerSyncIndicator : MonoBehaviour
{
	#region Fields
	[SerializeField]
	private GameObject m_preLoader;
	#endregion

	#region Class Implementation

	private void Awake()
	{
		Hide();
	}

	public void Show()
	{
		if (ConnectivityHelper.HasInternetConnection)
		{
			m_preLoader.SetActive(true);
		}
	}

	public void Hide()
	{
		m_preLoader.SetActive(false);
	}
	#endregion
}
