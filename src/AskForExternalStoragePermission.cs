/*
 * At Start, checks whether external storage write permission is already held and, if not, shows a
 * localized alert explaining why it is needed. Confirming the alert requests the permission
 * through AndroidPermissions, and the alert is dismissed once any answer comes back.
 */
using Fenlera;
using UnityEngine;
using Syreza;

public class AskForExternalStoragePermission : MonoBehaviour
{
	[SerializeField]
	AlertViewNew askForExternalStoragePermissionAlertPrefab;

	[SerializeField]
	AndroidPermissions androidPermissions;
		
	void Start()
	{
		TryShowAskForPermission ();
	}

	void TryShowAskForPermission()
	{
		if (!androidPermissions.HasPermission (AndroidPermissions.Permissions.WRITE_EXTERNAL_STORAGE)) {
			var localization = Singleton<Localization>.Instance;

			MessageChoiceAlertData data = new MessageChoiceAlertData
			{
				OnConfirm 			= NativeGrantPermission,
				titleText 			= localization.GetUpperCaseString("save_your_progress"),
				bodyText 			= localization.GetUpperCaseString("save_your_progress_body"),
				confirmButtonText 	= localization.GetUpperCaseString("proceed")
			};

			Singleton<AlertViewManagerNew>.Instance.Show(askForExternalStoragePermissionAlertPrefab, data);
		}
	}

	void NativeGrantPermission()
	{
		// The callback ignores whether the permission was granted, so the alert is dismissed both
		// on grant and on denial.
		androidPermissions.GrantPermission (AndroidPermissions.Permissions.WRITE_EXTERNAL_STORAGE, acceptedPermission =>
		{
			Singleton<AlertViewManagerNew>.Instance.DismissCurrentAlert ();
		});
	}
}
