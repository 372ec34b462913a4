/*
 * Evaluates "IsNotificationsEnabled" by matching the user's notification setting against the value
 * converted to bool; the operator is ignored.
 */
using System;
using Fenlera;

[ConditionIdentifier("IsNotificationsEnabled")]
public class IsNotificationsEnabledCondition : IConditionEvaluator
{
    public bool Evaluate(string operatr, object val)
    {
        return UserProperties.Instance.HasEnabledNotifications == Convert.ToBoolean(val);
    }
}
