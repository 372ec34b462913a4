using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// An A/B test run on the device. The caller assigns the player to the first group whose
    /// conditions are met; the assignment is kept in PlayerPrefs under "ClientABTest_" + Id (the
    /// group's Id) and "ClientABTest_" + Id + "_Type" (its type). JSON shape:
    /// <code>
    /// {
    ///     "Id": "WBTCrossPromoButton",
    ///     "Groups": [
    ///         { "Id": "A", "Type": "Control", "Percent": 50, "Conditions": [ ... ] },
    ///         { "Id": "B", "Type": "Test" }
    ///     ]
    /// }
    /// </code>
    /// A group's "Percent" (0 to 100, 100 when missing) is the chance that a player meeting its
    /// conditions is taken into it, so "50" then "100" splits the players in halves.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClientABTestConfig
    {
        public enum GroupType
        {
            Control,
            Test
        }

        [Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public class Group
        {
            [JsonProperty("Id")]
            private string m_id;

            [JsonProperty("Type")]
            private GroupType m_type;

            [JsonProperty("Percent")]
            private int m_percent = 100;

            [JsonProperty("Conditions")]
            private List<EnableConfig.Condition> m_conditions;

            internal string Id { get { return m_id; } }

            internal GroupType Type { get { return m_type; } }

            /// <summary>
            /// Every condition met and, below 100 percent, the chance drawn anew on each call.
            /// </summary>
            public bool HasMetConditions()
            {
                if (!EnableConfig.AreConditionsMet(m_conditions))
                {
                    return false;
                }
                if (m_percent >= 100)
                {
                    return true;
                }
                lock (s_random)
                {
                    return s_random.Next(100) < m_percent;
                }
            }
        }

        private const string PREFS_KEY_PREFIX = "ClientABTest_";
        private const string TYPE_KEY_SUFFIX = "_Type";

        private static readonly System.Random s_random = new System.Random();

        [JsonProperty("Id")]
        private string m_id;

        [JsonProperty("Groups")]
        private List<Group> m_groups;

        public IList<Group> ABTestGroups
        {
            get
            {
                if (m_groups == null)
                {
                    m_groups = new List<Group>();
                }
                return m_groups;
            }
        }

        public int GroupCount
        {
            get { return m_groups == null ? 0 : m_groups.Count; }
        }

        public bool IsAssigned
        {
            get { return PlayerPrefs.HasKey(GroupKey) && PlayerPrefs.HasKey(TypeKey); }
        }

        /// <summary>
        /// Keeps the player in the group and answers its type.
        /// </summary>
        public GroupType Assign(Group group)
        {
            PlayerPrefs.SetString(GroupKey, group.Id ?? string.Empty);
            PlayerPrefs.SetString(TypeKey, group.Type.ToString());
            return group.Type;
        }

        public bool IsAssignedToGroup(GroupType type)
        {
            return IsAssigned && PlayerPrefs.GetString(TypeKey) == type.ToString();
        }

        private string GroupKey
        {
            get
            {
                if (string.IsNullOrEmpty(m_id))
                {
                    Debug.LogWarning("[ClientABTestConfig] No Id; using the shared default key");
                    return PREFS_KEY_PREFIX + "Default";
                }
                return PREFS_KEY_PREFIX + m_id;
            }
        }

        private string TypeKey
        {
            get { return GroupKey + TYPE_KEY_SUFFIX; }
        }
    }
}
