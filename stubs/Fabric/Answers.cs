// Stands in for the Fabric Answers analytics SDK: each event the game logs is written to the log with its arguments.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Write("LogCustom", customAttributes, eventName);
        }

        public static void LogLogin(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Write("LogLogin", customAttributes, method, success);
        }

        public static void LogShare(string method = null, string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
        {
            Write("LogShare", customAttributes, method, contentName, contentType, contentId);
        }

        public static void LogLevelEnd(string levelName = null, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Write("LogLevelEnd", customAttributes, levelName, score, success);
        }

        private static void Write(string method, Dictionary<string, object> customAttributes, params object[] arguments)
        {
            string text = string.Join(", ", arguments.Select(a => a == null ? "null" : a.ToString()));
            string attributes = customAttributes == null
                ? "null"
                : "{" + string.Join(", ", customAttributes.Select(p => p.Key + ": " + (p.Value == null ? "null" : p.Value.ToString()))) + "}";
            Debug.Log("Answers." + method + "(" + text + ", " + attributes + ")");
        }
    }
}
