namespace Syreza
{
    public enum EnvironmentType
    {
        Production,
        Development,
        QA,
        Creator,
        Tutorial
    }

    public enum DebugLog
    {
        Off,
        On
    }

    public enum AndroidStore
    {
        Google,
        Amazon
    }
}
