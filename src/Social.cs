/*
 * Opens the game's store page in the Amazon or Google Play store, depending on where the Android
 * install came from, and asks Facebook only for publishing permission.
 */
using System.Collections.Generic;
using Syreza;
using Fenlera;
using UnityEngine;

public class Social : SocialManager
{
	public override void OpenAppStorePage()
	{
		string link = string.Empty;

		if (Environment.Instance.AndroidInstalledFrom == AndroidStore.Amazon)
		{
			link = "amzn://apps/android?p=se.meldenix.wordbrain";
		}
		else
		{
			link = "market://details?id=se.meldenix.wordbrain";
		}

		Debug.Log("Opening url " + link);
		Application.OpenURL(link);
	}

    protected override List<string> GetFacebookPermissions()
    {
        var permissionList = new List<string>();
		permissionList.Add("publish_actions");
        return permissionList;
    }
}
