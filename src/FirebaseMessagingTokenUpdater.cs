/*
 * Forwards changed Firebase push tokens. Each token update is compared with the copy stored in
 * PlayerPrefs, and only a non-empty token that differs from it is saved and sent through
 * RequestRegisterPushNotificationToken.
 */
using Fenlera;
using UnityEngine;

[RequireComponent(typeof(FirebaseMessaging))]
public class FirebaseMessagingTokenUpdater : MonoBehaviour {

    FirebaseMessaging _firebase;
    void Awake() {
        _firebase = GetComponent<FirebaseMessaging>();
    }

    void Start() {
        _firebase.OnTokenUpdated += OnTokenUpdated;
    }

    void OnTokenUpdated(string token) {
        // firstToken starts null and then takes lastToken, so when a request goes out both
        // arguments carry the same new token. An empty or unchanged token leaves both null, and
        // nothing is sent.
        string firstToken = null;
        string lastToken = null;
        if (!token.IsNullOrEmpty()) {
            string savedToken = PlayerPrefs.GetString("FirebaseToken", string.Empty);
            if (savedToken.IsNullOrEmpty() || savedToken != token) {
                lastToken = token;
                PlayerPrefs.SetString("FirebaseToken", lastToken);
            }
        }

        if (firstToken.IsNullOrEmpty()) {
            firstToken = lastToken;
        }
        if (!lastToken.IsNullOrEmpty() || !firstToken.IsNullOrEmpty()) {
            Spitfire.UserMethods.RequestRegisterPushNotificationToken(firstToken, lastToken);
        }
    }
}
