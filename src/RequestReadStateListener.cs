/*
 * Forwards each state or sync-state response to an Inspector-configured UnityEvent.
 */
using System;
using UnityEngine;

public class RequestReadStateListener : MonoBehaviour {
	[SerializeField]
	private UserStateEvent OnResponse;

	[Serializable]
	private class UserStateEvent : UnityEngine.Events.UnityEvent<StateResponse> {}

	private void Start() {
		Spitfire.QueueExecutor.ListenToRequests((request, response) => {
			// The cast yields null when the response is not a StateResponse.
			OnResponse.Invoke(response as StateResponse);
		}, typeof(StateRequest), typeof(SyncUserStateRequest));
	}
}
