/*
 * Raises an Inspector-configured UnityEvent each time the queue executor reports a login, Facebook
 * login or register request; request and response are not passed on.
 */
using UnityEngine;
using System;

public class RequestLoginListener : MonoBehaviour {
	[SerializeField]
	private UserLoggedInEvent OnResponse;

	[Serializable]
	private class UserLoggedInEvent : UnityEngine.Events.UnityEvent {}

	private void Start() {
		Spitfire.QueueExecutor.ListenToRequests((request, response) => {
			OnResponse.Invoke();
		}, typeof(DavinciConnector.RequestLogin), typeof(DavinciConnector.RequestFacebookLogin), typeof(DavinciConnector.RequestRegister));
	}
}
