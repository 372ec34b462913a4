/*
 * Shared singleton that owns an ABTestManager component, waits for the user to log in and then
 * logs login analytics and the ad tracking setting. On every resume from pause it logs an AppStart
 * event and, for a logged-in user, refreshes client settings and products at most once an hour.
 */
using System.Collections;
using UnityEngine;
using Fenlera;
using Fabric.Answers;
using System;
using System.Collections.Generic;

namespace Syreza {
    public class MasterCommanderBase : Singleton<MasterCommanderBase> {
        private ABTestManager abTestManager;
        /// <summary>
        /// Starts at creation time, so the first resume refresh can happen only an hour after load.
        /// </summary>
        private DateTime lastRequestsOnAppResumed = DateTime.Now;

        public ABTestManager ABTestManager {
            get {
                // Creates the component on first use, so access before Awake still gets one.
                if (abTestManager == null) {
                    abTestManager = gameObject.AddComponent<ABTestManager>();
                }
                return abTestManager;
            }
        }

        protected virtual void Awake() {
            if (abTestManager == null) {
                abTestManager = gameObject.AddComponent<ABTestManager>();
            }
        }

        protected virtual IEnumerator Start() {
            StartCoroutine(CheckForLoginCoroutine());

            yield return null;
        }

        void OnApplicationPause(bool pauseStatus) {
            // false means the app is resuming.
            if (pauseStatus == false) {
                if (Spitfire.UserMethods.IsLoggedIn) {
                    TimeSpan oneHour = new TimeSpan(1, 0, 0);
                    
                    // Resuming 30 minutes after the last refresh skips it; 61 minutes after runs
                    // it and restarts the hour.
                    if (DateTime.Now > lastRequestsOnAppResumed + oneHour) {
                        // These two request methods should only be called when there is a logged in user! :)
                        Spitfire.Common.ReadClientSettings();
                        Spitfire.Commerce.RequestProducts(null);

                        lastRequestsOnAppResumed = DateTime.Now;
                    }
                }

                // Logged on each resume, logged in or not.
                Spitfire.DavinciEvents.LogEvent(DavinciEventType.AppStart, string.Empty, string.Empty, string.Empty);
            }
        }

        private IEnumerator CheckForLoginCoroutine() {
            // Checks twice per second; the loop never ends while no user logs in.
            while (Spitfire.UserMethods.IsLoggedIn == false) {
                yield return new WaitForSeconds(0.5f);
            }

            OnDavinciLogin();
            yield break;
        }

        private void OnDavinciLogin() {
            if (Spitfire.UserMethods.IsLoggedIn) {
                Debug.Log("Davinci login successful! username = " + Spitfire.UserMethods.Player.username);
                Answers.LogLogin("Davinci", true, new Dictionary<string, object> {
                    { "UserId", string.Empty + Spitfire.UserMethods.Player.userId },
                    { "AmazonUser", (Environment.Instance.AndroidInstalledFrom == AndroidStore.Amazon).ToString() },
                });

                AdManager.LogAdTrackingSetting();
            }
        }
    }
}
