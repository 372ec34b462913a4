// Stands in for the push messaging SDK (Firebase.Messaging): after Initialize it hands out this device's registration token, on the next frame, through TokenReceived.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        private static string s_initializedFor;

        /// <summary>Raised on the frame after each Initialize with the device's token.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>True once Initialize has run on this device (data folder).</summary>
        public static bool IsInitialized
        {
            get { return s_initializedFor != null && s_initializedFor == Application.persistentDataPath; }
        }

        /// <summary>The device's registration token: made from its unique identifier, so stable per data folder.</summary>
        public static string Token
        {
            get
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("push:" + SystemInfo.deviceUniqueIdentifier));
                return "stand-in-push:" + Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static void Initialize()
        {
            Debug.Log("FirebaseMessaging.Initialize()");
            UniRx.FrameClock.After(TimeSpan.Zero, () =>
            {
                s_initializedFor = Application.persistentDataPath;
                string token = Token;
                Debug.Log("FirebaseMessaging: token received " + token);
                EventHandler<TokenReceivedEventArgs> handler = TokenReceived;
                if (handler != null) { handler(null, new TokenReceivedEventArgs(token)); }
            });
        }
    }
}
