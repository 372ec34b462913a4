// Namespaces of the Fenlera library that some files import without using anything from them.
namespace Fenlera.SimpleAttributes
{
    internal static class SimpleAttributesNamespace
    {
    }
}

namespace Fenlera.Privacy
{
    internal static class PrivacyNamespace
    {
    }
}
