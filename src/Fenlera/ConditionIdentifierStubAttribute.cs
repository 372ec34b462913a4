using System;

namespace Fenlera
{
    /// <summary>
    /// The identifier by which a condition of the client settings names an IConditionEvaluator
    /// class, e.g. [ConditionIdentifierStub("HintBalance")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ConditionIdentifierStubAttribute : Attribute
    {
        private readonly string m_identifier;

        public ConditionIdentifierStubAttribute(string identifier)
        {
            m_identifier = identifier;
        }

        public string Identifier
        {
            get { return m_identifier; }
        }
    }
}
