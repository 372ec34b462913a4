namespace Fenlera
{
    /// <summary>
    /// One kind of condition of the client settings. A class implementing it names itself with
    /// [ConditionIdentifier("Id")] and needs a parameterless constructor; EnableConfig finds it
    /// by that identifier.
    /// </summary>
    public interface IConditionEvaluator
    {
        /// <summary>
        /// Whether the condition holds for the given operator ("==", ">=", ... or whatever the
        /// evaluator understands) and value.
        /// </summary>
        bool Evaluate(string operatr, object val);
    }
}
