namespace Syreza
{
    public enum EnvironmentType
    {
        Production,
        Development,
        QA,
        // The pack and level cells open every row under these names: the same environment as Development.
        Creator = Development,
        Tutorial = Development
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
