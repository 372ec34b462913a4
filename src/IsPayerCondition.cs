/*
 * Evaluates "IsPayer" by comparing the payer flag with the value as a bool, ignoring the operator.
 */
using System;
using Fenlera;

[ConditionIdentifier("IsPayer")]
public class IsPayerCondition : IConditionEvaluator
{
    public bool Evaluate(string operatr, object val)
    {
        return UserProperties.Instance.IsPayer == Convert.ToBoolean(val);
    }
}
