using System;

namespace Fenlera
{
    /// <summary>
    /// The identifier by which a condition of the client settings names an IConditionEvaluator
    /// class, e.g. [ConditionIdentifier("HintBalance")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ConditionIdentifierAttribute : Attribute
    {
        private readonly string m_identifier;

        public ConditionIdentifierAttribute(string identifier)
        {
            m_identifier = identifier;
        }

        public string Identifier
        {
            get { return m_identifier; }
        }
    }
}
