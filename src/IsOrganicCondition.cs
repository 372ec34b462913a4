/*
 * Matches IsOrganic by comparing the install's organic flag with the value as a boolean.
 */
using Fenlera;

[ConditionIdentifier("IsOrganic")]
public class IsOrganicCondition : IConditionEvaluator {
  public bool Evaluate(string operatr, object value) {
    return Singleton<UserProperties>.Instance.IsOrganicInstall == System.Convert.ToBoolean(value);
  }
}
