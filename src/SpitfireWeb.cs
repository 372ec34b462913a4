/*
 * Adds nothing; base IsSupportedOnPlatform returns false, so StartLoad never selects it.
 */
using DavinciConnector;

public class SpitfireWeb : SpitfireProvider
{
}
