/*
 * Matches the GrossSpendUSD condition by comparing the user's gross spend with the value using the
 * given operator. A null or unknown operator logs a warning and yields false.
 */
using Fenlera;
using UnityEngine;
using DavinciConnector;

[ConditionIdentifier("GrossSpendUSD")]
public class GrossSpendUsdCondition : IConditionEvaluator {
  public bool Evaluate(string operatr, object val) {
    // An unboxing cast, so the value must be a boxed double; a boxed int or string throws
    // InvalidCastException.
    var value = (double)val;

    switch (operatr ?? string.Empty) {
      case "=":
      case "==":
          return Singleton<UserProperties>.Instance.GrossSpendUsd == value;        
      case ">":
          return Singleton<UserProperties>.Instance.GrossSpendUsd > value;
      case ">=":
          return Singleton<UserProperties>.Instance.GrossSpendUsd >= value;
      case "<":
          return Singleton<UserProperties>.Instance.GrossSpendUsd < value;
      case "<=":
          return Singleton<UserProperties>.Instance.GrossSpendUsd <= value;
    default:
      Debug.LogWarning("[GrossSpendUsd] Invalid operator: " + operatr);
      return false;
    }
  }
}
