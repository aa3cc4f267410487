/// <summary>
/// Holds one compile-time version string, visible only inside this assembly.
/// </summary>
internal static class AppVersion
{
    internal const string VERSION = "2026.01.14.114";
}
