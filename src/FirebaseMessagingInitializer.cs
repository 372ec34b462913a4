/*
 * Waits each frame until the Spitfire singleton reports loaded. After that, on every RequestLogin
 * response, it initializes Firebase messaging on this object if the user has enabled
 * notifications.
 */
using System.Collections;
using DavinciConnector;
using Fenlera;
using UnityEngine;

[RequireComponent(typeof(FirebaseMessaging))]
public class FirebaseMessagingInitializer : Singleton<FirebaseMessagingInitializer> {

	IEnumerator Start() {
		while (!Singleton<Spitfire>.Instance.IsLoaded()) {
			yield return null;
		}
		Spitfire.QueueExecutor.ListenToRequests((type, response) => {
			if (Singleton<UserProperties>.Instance.HasEnabledNotifications) {
			    InitializeFirebase();
			}
		}, typeof(RequestLogin));
	}

	public void InitializeFirebase(){
		GetComponent<FirebaseMessaging>().Initialize();
	}
}
