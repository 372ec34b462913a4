/*
 * Bridges permission requests to a native Android plugin class and hands the result back through a
 * per-permission callback. GrantPermission stores the callback under the permission's id string
 * before calling the plugin. OnPermissionGranted or OnPermissionDenied later receives that same
 * id, invokes the callback with true or false, and removes it. HasPermission is a plain
 * synchronous query to the same plugin class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissions : MonoBehaviour
{
	public enum Permissions
	{
		WRITE_EXTERNAL_STORAGE	= 0,
		GET_ACCOUNTS			= 1
	}

	/// <summary>
	/// Indexed by the Permissions enum value, so the enum and this array must stay in the same
	/// order.
	/// </summary>
	private static string[] m_permissionIds = {
		"android.permission.WRITE_EXTERNAL_STORAGE",
		"android.permission.GET_ACCOUNTS"
	};

	private Dictionary<string, Action<bool>> m_callbackDictionary = new Dictionary<string, Action<bool>> ();

	public void GrantPermission(Permissions permission, Action<bool> successCallback)
	{
		// Only one callback is kept per permission, so a second request before the answer arrives
		// replaces the first callback.
		m_callbackDictionary [m_permissionIds [(int)permission]] = successCallback;

		using (AndroidJavaClass pluginClass = new AndroidJavaClass ("se.meldenix.androidpermissiongranter.PermissionGranter")) {
			pluginClass.CallStatic ("grantPermission", m_permissionIds [(int)permission]);
		}
	}

	public bool HasPermission(Permissions permission)
	{
		using (AndroidJavaClass pluginClass = new AndroidJavaClass ("se.meldenix.androidpermissiongranter.PermissionGranter")) {
			return pluginClass.CallStatic <bool>("hasPermission", m_permissionIds [(int)permission]);
		}
	}

	void OnPermissionGranted(string permissionId)
	{
		Debug.Log (permissionId + ", OnPermissionGranted");

		Action<bool> callback;
		// An id with no stored callback is ignored. A stored callback fires once and is then
		// removed, so a repeated result for the same id does nothing.
		if (m_callbackDictionary.TryGetValue (permissionId, out callback)) {
			if (callback != null) {
				callback (true);
			}

			m_callbackDictionary.Remove (permissionId);
		}
	}

	void OnPermissionDenied(string permissionId)
	{
		Debug.Log (permissionId + ", OnPermissionDenied");
						
		Action<bool> callback;
		if (m_callbackDictionary.TryGetValue (permissionId, out callback)) {
			if (callback != null) {
				callback (false);
			}

			m_callbackDictionary.Remove (permissionId);
		}
	}
}
