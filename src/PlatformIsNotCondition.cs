/*
 * Mirrors PlatformIsCondition with each check negated. An unknown name still returns true, so for
 * unknown names it is not the opposite of PlatformIs, since both conditions pass.
 */
using Syreza;
using Fenlera;
using UnityEngine;

[ConditionIdentifier("PlatformIsNot")]
public class PlatformIsNotCondition : IConditionEvaluator {
  public bool Evaluate(string operatr, object value) {
    string platform = System.Convert.ToString(value);

    switch (platform.ToLower()) {
    case "amazon":
      return Environment.Instance.AndroidInstalledFrom != AndroidStore.Amazon;

    case "android":
      return AppUtils.Platform != RuntimePlatform.Android;

    case "ios":
    case "iphone":
    case "ipad":
      return AppUtils.Platform != RuntimePlatform.IPhonePlayer;

    case "facebook":
    case "webgl":
      return AppUtils.Platform != RuntimePlatform.WebGLPlayer;

    default:
      Debug.LogWarning("[PlatformIsNotCondition] Unknown platform " + value);
      return true;
    }
  }
}
