/*
 * Matches PlatformIs with a case-insensitive platform name from value. "amazon" tests the Android
 * install store, not the runtime platform. Several aliases share one check, e.g. "facebook" and
 * "webgl". An unknown name logs a warning but still returns true.
 */
using Syreza;
using Fenlera;
using UnityEngine;

[ConditionIdentifier("PlatformIs")]
public class PlatformIsCondition : IConditionEvaluator {
  public bool Evaluate(string operatr, object value) {
    string platform = System.Convert.ToString(value);

    switch (platform.ToLower()) {
    case "amazon":
      return Environment.Instance.AndroidInstalledFrom == AndroidStore.Amazon;

    case "android":
      return AppUtils.Platform == RuntimePlatform.Android;

    case "ios":
    case "iphone":
    case "ipad":
      return AppUtils.Platform == RuntimePlatform.IPhonePlayer;

    case "facebook":
    case "webgl":
      return AppUtils.Platform == RuntimePlatform.WebGLPlayer;

    default:
      Debug.LogWarning(string.Format("[PlatformIsCondition] Unknown platform {0}", value));
      return true;
    }
  }
}
