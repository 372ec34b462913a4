/*
 * Evaluates a "CurrentPack" condition by comparing the player's current pack with the given value,
 * using =, ==, >, >=, < or <=; any other operator, null included, logs a warning and returns
 * false.
 */
using System;
using Fenlera;
using UnityEngine;

[ConditionIdentifier("CurrentPack")]
public class CurrentPackCondition : IConditionEvaluator
{
    public bool Evaluate(string operatr, object val)
    {
        // Convert.ToInt32 takes numbers or numeric strings, e.g. "3" becomes 3; a null value
        // becomes 0.
        int conVal = Convert.ToInt32(val);

        switch (operatr ?? string.Empty)
        {
            case "=":
            case "==":
                return UserProperties.Instance.playerProgress.GetCurrentPack() == conVal;
            case ">=":
                return UserProperties.Instance.playerProgress.GetCurrentPack() >= conVal;
            case ">":
                return UserProperties.Instance.playerProgress.GetCurrentPack() > conVal;
            case "<":
                return UserProperties.Instance.playerProgress.GetCurrentPack() < conVal;
            case "<=":
                return UserProperties.Instance.playerProgress.GetCurrentPack() <= conVal;
        }

        Debug.LogWarning("[PackProgressEvaluator] Invalid operator: " + operatr);
        return false;
    }
}
