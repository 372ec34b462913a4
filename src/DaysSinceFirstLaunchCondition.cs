/*
 * Evaluates a "DaysSinceFirstLaunch" condition by comparing whole days since
 * ApplicationStatistics' first launch date with the value; an unknown or null operator logs a
 * warning and gives false.
 */
using System;
using Fenlera;
using UnityEngine;

[ConditionIdentifier("DaysSinceFirstLaunch")]
public class DaysSinceFirstLaunchCondition : IConditionEvaluator
{
    public bool Evaluate(string operatr, object val)
    {
        int conVal = Convert.ToInt32(val);

        ApplicationStatistics appStats = ApplicationStatistics.Instance;
        // The cast drops the fraction, e.g. 2.9 days counts as 2, so "==" 2 holds for the whole
        // third day.
        int days = (int)(DateTime.Now - appStats.FirstLaunchDate).TotalDays;

        switch (operatr ?? string.Empty)
        {
            case "=":
            case "==":
                return days == conVal;
            case ">":
                return days > conVal;
            case ">=":
                return days >= conVal;
            case "<":
                return days < conVal;
            case "<=":
                return days <= conVal;
        }

        Debug.LogWarning("[DaysPlayedEvaluator] Invalid operator: " + operatr);
        return false;
    }
}
