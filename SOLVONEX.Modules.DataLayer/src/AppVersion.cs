/// <summary>
/// Holds the build version as a compile-time string constant.
/// </summary>
internal static class AppVersion {
	internal const string VERSION = "2026.01.14.114";
}
