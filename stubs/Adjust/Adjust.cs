// Stands in for the Adjust attribution SDK (com.adjust.sdk): the game only imports the namespace and calls nothing in it.
namespace com.adjust.sdk
{
    internal static class AdjustNamespace
    {
    }
}
