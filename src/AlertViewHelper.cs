/*
 * Shows a confirmation alert by passing the serialized prefab and the caller's data to the shared
 * AlertViewManagerNew.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;

public class AlertViewHelper : Singleton<AlertViewHelper>
{
	[SerializeField]
	AlertViewNew m_confirmationAlertViewPrefab;

	public void ShowConfirmation(AlertViewData data)
	{
		Singleton<AlertViewManagerNew>.Instance.Show (m_confirmationAlertViewPrefab, data);
	}
}
