//*******************TOUJOURS EN DERNIERE LIGNE
internal static class AppVersion
{
    /// <summary>
    /// A const, so each referencing assembly embeds the value at its own build.
    /// </summary>
    internal const string VERSION = "2026.01.14.114";
}
