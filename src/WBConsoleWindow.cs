/*
 * Debug console on top of ConsoleWindow: at start it sizes two buttons per row across the screen
 * and hides the window. Each Settings message starts a coroutine that keeps a session-milestone
 * interstitial loaded. DrawGui then lays out three rows of buttons for hints, environment
 * switching, ad display and a test notification, plus labels with user spend and progress values.
 * GetChildButtonHeight and GetChildButtonRowCount report that grid's size to the base class.
 */
using Syreza;
using Fenlera;
using Fenlera.SimpleAttributes;

using UnityEngine;

using System;
using System.Collections;

using UniRx;
using DavinciConnector;
using System.Collections.Generic;

public class WBConsoleWindow : ConsoleWindow {
  private const int BoardSize = 3;
  private const double NotificationTriggerTimeSec = 30;
  private const float ButtonHeight = 100f;
  private const float NumButtonsPerRow = 2f;
  private const int NumRows = 3;

  [SerializeField] private NotificationScheduler _notificationScheduler = default;

  private float _buttonWidth;

  protected override void OnStart() {
    // Each button gets half the screen width, e.g. 540 px on a 1080 px screen.
    _buttonWidth = Screen.width / NumButtonsPerRow;
    ShowConsoleWindow(false);
    
    MessageBroker.Default.Receive<DavinciConnector.Settings>().Subscribe(settings => {      
      // Each Settings message starts a separate polling coroutine.
      StartCoroutine(CheckAds());
    });
  }

  private IEnumerator CheckAds(){
    // If ad support is not initialized two seconds in, the coroutine ends without retrying.
    yield return new WaitForSeconds(2);

    if (LANSAVANAdSupport.AdSupport.IsInitialized) {
      AdManager.Instance.LoadInterstitial(AdPlacement.SessionMilestone);
      yield return new WaitForSeconds(10);

      // Polls every 20 seconds while the object is active, reloading only when no interstitial is
      // ready.
      while (gameObject.activeInHierarchy) {
        if (!AdManager.Instance.IsInterstitialReady(AdPlacement.SessionMilestone)) {
          AdManager.Instance.LoadInterstitial(AdPlacement.SessionMilestone);
        }
       
        yield return new WaitForSeconds(20);
      }
    }
  }

  protected override void DrawGui() {
    if (Minimized) {
      return;
    }

    
    // Rows sit at y = 1, 2 and 3 × ButtonHeight (100, 200, 300 px), the three rows NumRows
    // reports.
    var rect = new Rect(0, ButtonHeight, _buttonWidth, ButtonHeight);
    if (GUI.Button(rect, "+10 HINTS")) {          
      Spitfire.WordBrainMethods.GiveHints(10, "CONSOLE", null);
    }   

    rect = new Rect(_buttonWidth, ButtonHeight, _buttonWidth, ButtonHeight);
    // The label depends on the current environment; switching to Development is what this console
    // labels as unlocking all levels.
    if (Syreza.Environment.Instance.Type == EnvironmentType.Production) {
      if (GUI.Button(rect, "UNLOCK ALL LEVELS")) {
        Syreza.Environment.Instance.Type = EnvironmentType.Development;
      }
    } else {
      if (GUI.Button(rect, "RE-LOCK ALL LEVELS")) {
        Syreza.Environment.Instance.Type = EnvironmentType.Production;
      }
    }

    rect = new Rect(0, 2 * ButtonHeight, _buttonWidth, ButtonHeight);
    // Greys out the ad buttons until ads are ready; GUI.enabled is reset to true afterwards so
    // later controls stay clickable.
    GUI.enabled = LANSAVANAdSupport.AdSupport.IsInitialized && AdManager.Instance.IsInterstitialReady(AdPlacement.SessionMilestone);
    if(GUI.Button(rect, "SHOW INTERSTITIAL AD")) {
      AdManager.Instance.TryToShowInterstitial(AdPlacement.SessionMilestone);
    }

    GUI.enabled = LANSAVANAdSupport.AdSupport.IsInitialized && AdManager.Instance.IsRewardedVideoReady();
    rect = new Rect(_buttonWidth, 2 * ButtonHeight, _buttonWidth, ButtonHeight);
    if (GUI.Button(rect, "SHOW VIDEO AD")) {
      AdManager.Instance.TryToShowRewardedVideo();
    }

    GUI.enabled = true;

    rect = new Rect(0, 3 * ButtonHeight, _buttonWidth, ButtonHeight);
    if(GUI.Button(rect, $"({NotificationTriggerTimeSec}s) LOCAL NOTIFICATION")) {
      DateTime triggerTime = DateTime.Now.AddSeconds(NotificationTriggerTimeSec);
      _notificationScheduler.ScheduleLocalNotification(triggerTime, "WordBrain", "I came from the console!");
    }

    // Labels start half a row down in the right column, and each following label is drawn 15 px
    // higher.
    rect = new Rect(_buttonWidth + 10, 3 * ButtonHeight + ButtonHeight / 2, _buttonWidth*2 - 10, ButtonHeight);    
    GUI.Label(rect, $"Gross Spend USD: {Singleton<UserProperties>.Instance.GrossSpendUsd}");
    rect.y -= 15;
    GUI.Label(rect, $"Is Payer: {Singleton<UserProperties>.Instance.IsPayer}");
    rect.y -= 15;
    GUI.Label(rect, $"Is Organic: {Singleton<UserProperties>.Instance.IsOrganicInstall}");
    rect.y -= 15;
    GUI.Label(rect, $"Pack: {Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack()}");
  }

  protected override float GetChildButtonHeight() {
    return ButtonHeight;
  }

  protected override int GetChildButtonRowCount() {
    return NumRows;
  }
}
