/// <summary>
/// Holds the build version string as an assembly-internal compile-time constant.
/// </summary>
internal static class AppVersion
{
    internal const string VERSION = "2026.01.14.114";
}
