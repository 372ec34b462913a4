/*
 * Forwards each client settings response to an Inspector-configured UnityEvent.
 */
using UnityEngine;
using System;

public class RequestSettingsListener : MonoBehaviour {
	[SerializeField]
	private SettingsEvent OnResponse;

	[Serializable]
	private class SettingsEvent : UnityEngine.Events.UnityEvent<DavinciConnector.Settings> {}

	private void Start() {
		Spitfire.QueueExecutor.ListenToRequests((request, response) => {
			// A response of any other type arrives as null.
			OnResponse.Invoke(response as DavinciConnector.Settings);
		}, typeof(DavinciConnector.RequestSettings));
	}
}
