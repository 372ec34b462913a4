/*
 * Evaluates a "HintBalance" condition by comparing the player's hint count with the value.
 * Example: 5 hints, operator ">=", value "3" gives true; "!=" is not handled, so it logs a warning
 * and gives false.
 */
using System;
using Fenlera;
using UnityEngine;

[ConditionIdentifier("HintBalance")]
public class HintBalanceCondition : IConditionEvaluator
{
    public bool Evaluate(string operatr, object val)
    {
        int conVal = Convert.ToInt32(val);

        switch (operatr ?? string.Empty)
        {
            case "=":
            case "==":
                return UserProperties.Instance.playerProgress.hints == conVal;
            case ">":
                return UserProperties.Instance.playerProgress.hints > conVal;
            case ">=":
                return UserProperties.Instance.playerProgress.hints >= conVal;
            case "<":
                return UserProperties.Instance.playerProgress.hints < conVal;
            case "<=":
                return UserProperties.Instance.playerProgress.hints <= conVal;
        }

        Debug.LogWarning("[HintBalanceEvaluator] Invalid operator: " + operatr);
        return false;
    }
}
