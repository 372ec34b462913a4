// Stands in for outside namespaces that game files import but take nothing from (Zenject, MiniJSON, Cupboard, Davinci, the engine's Analytics and Assertions); each holds one placeholder type so the import resolves.
namespace Zenject
{
    internal static class ZenjectNamespace
    {
    }
}

namespace MiniJSON
{
    internal static class MiniJSONNamespace
    {
    }
}

namespace Cupboard
{
    internal static class CupboardNamespace
    {
    }
}

namespace Davinci
{
    internal static class DavinciNamespace
    {
    }
}

namespace UnityEngine.Analytics
{
    internal static class AnalyticsNamespace
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NetworkingNamespace
    {
    }
}
