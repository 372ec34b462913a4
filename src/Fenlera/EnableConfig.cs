using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// A switch of the client settings: on when "Enabled" is true and every listed condition is
    /// met. JSON shape (both members optional; a missing "Enabled" is off, missing "Conditions"
    /// are met):
    /// <code>
    /// {
    ///     "Enabled": true,
    ///     "Conditions": [
    ///         { "Id": "HintBalance", "Operator": ">=", "Value": 5 },
    ///         { "Id": "PlatformIs", "Value": "android" }
    ///     ]
    /// }
    /// </code>
    /// "Id" is the identifier in the [ConditionIdentifier] attribute of an IConditionEvaluator
    /// class; "Operator" and "Value" are handed to its Evaluate. A number, or text that reads as
    /// one, is handed on as a double; true/false as a bool; other text as a string. An unknown
    /// identifier, or an evaluator that throws, counts as not met and logs a warning.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableConfig
    {
        /// <summary>
        /// One entry of "Conditions".
        /// </summary>
        [Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public class Condition
        {
            [JsonProperty("Id")]
            private string m_id;

            [JsonProperty("Operator")]
            private string m_operator;

            [JsonProperty("Value")]
            private object m_value;

            internal bool IsMet()
            {
                IConditionEvaluator evaluator = FindEvaluator(m_id);
                if (evaluator == null)
                {
                    Debug.LogWarning("[EnableConfig] Unknown condition: " + m_id);
                    return false;
                }

                try
                {
                    return evaluator.Evaluate(m_operator, NormalizeValue(m_value));
                }
                catch (Exception e)
                {
                    Debug.LogWarning(string.Format("[EnableConfig] Condition {0} {1} {2} failed: {3}", m_id, m_operator, m_value, e.Message));
                    return false;
                }
            }
        }

        private static readonly object s_lock = new object();
        private static Dictionary<string, IConditionEvaluator> s_evaluators;
        private static int s_scannedAssemblyCount;

        [JsonProperty("Enabled")]
        private bool m_enabled;

        [JsonProperty("Conditions")]
        private List<Condition> m_conditions;

        public bool IsEnabledAndHasMetConditions
        {
            get { return m_enabled && AreConditionsMet(m_conditions); }
        }

        /// <summary>
        /// True when every condition of the list is met; an empty or missing list is met. All
        /// conditions are evaluated, so each unknown one is reported.
        /// </summary>
        internal static bool AreConditionsMet(IList<Condition> conditions)
        {
            bool allMet = true;
            if (conditions != null)
            {
                for (int i = 0; i < conditions.Count; i++)
                {
                    if (conditions[i] != null && !conditions[i].IsMet())
                    {
                        allMet = false;
                    }
                }
            }
            return allMet;
        }

        private static object NormalizeValue(object value)
        {
            if (value == null || value is bool || value is double)
            {
                return value;
            }

            if (value is long || value is int || value is float || value is decimal)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            string text = value as string;
            if (text != null)
            {
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) &&
                    !double.IsNaN(number) && !double.IsInfinity(number))
                {
                    return number;
                }
            }

            return value;
        }

        private static IConditionEvaluator FindEvaluator(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return null;
            }

            lock (s_lock)
            {
                IConditionEvaluator evaluator;
                if (s_evaluators != null && s_evaluators.TryGetValue(identifier, out evaluator))
                {
                    return evaluator;
                }

                // Scanned on first use, and again on a miss once more assemblies are loaded.
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (s_evaluators == null || assemblies.Length != s_scannedAssemblyCount)
                {
                    s_evaluators = ScanEvaluators(assemblies);
                    s_scannedAssemblyCount = assemblies.Length;
                    if (s_evaluators.TryGetValue(identifier, out evaluator))
                    {
                        return evaluator;
                    }
                }
                return null;
            }
        }

        private static Dictionary<string, IConditionEvaluator> ScanEvaluators(Assembly[] assemblies)
        {
            Dictionary<string, IConditionEvaluator> evaluators = new Dictionary<string, IConditionEvaluator>(StringComparer.OrdinalIgnoreCase);
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }

                foreach (Type type in types)
                {
                    if (type == null || type.IsAbstract || type.IsInterface || !typeof(IConditionEvaluator).IsAssignableFrom(type))
                    {
                        continue;
                    }

                    ConditionIdentifierAttribute attribute = type.GetCustomAttribute<ConditionIdentifierAttribute>(false);
                    if (attribute == null || string.IsNullOrEmpty(attribute.Identifier))
                    {
                        continue;
                    }

                    if (evaluators.ContainsKey(attribute.Identifier))
                    {
                        Debug.LogWarning(string.Format("[EnableConfig] Condition {0} is named by both {1} and {2}; using {1}", attribute.Identifier, evaluators[attribute.Identifier].GetType().FullName, type.FullName));
                        continue;
                    }

                    if (type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        Debug.LogWarning("[EnableConfig] Condition class without a parameterless constructor: " + type.FullName);
                        continue;
                    }

                    evaluators.Add(attribute.Identifier, (IConditionEvaluator)Activator.CreateInstance(type));
                }
            }
            return evaluators;
        }
    }
}
