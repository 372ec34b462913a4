using System;
using Firebase.Messaging;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Push messaging on this object: Initialize starts the SDK, and each registration token it hands
    /// out is passed on through OnTokenUpdated.
    /// </summary>
    public class FirebaseMessaging : MonoBehaviour
    {
        public event Action<string> OnTokenUpdated;

        private bool m_listening;

        public void Initialize()
        {
            if (!m_listening)
            {
                Firebase.Messaging.FirebaseMessaging.TokenReceived += HandleTokenReceived;
                m_listening = true;
            }
            Firebase.Messaging.FirebaseMessaging.Initialize();
        }

        private void HandleTokenReceived(object sender, TokenReceivedEventArgs e)
        {
            if (this == null)
            {
                StopListening();
                return;
            }
            Debug.Log("FirebaseMessaging: token " + e.Token);
            if (OnTokenUpdated != null)
            {
                OnTokenUpdated(e.Token);
            }
        }

        private void StopListening()
        {
            if (m_listening)
            {
                Firebase.Messaging.FirebaseMessaging.TokenReceived -= HandleTokenReceived;
                m_listening = false;
            }
        }

        private void OnDestroy()
        {
            StopListening();
        }

        /// <summary>The SDK outlives the app's objects, so the app's end also stops the listening.</summary>
        private void OnApplicationQuit()
        {
            StopListening();
        }
    }
}
