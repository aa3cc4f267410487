/// <summary>
/// Globale Version für den Client.
/// </summary>
#pragma warning disable S3903 // Types should be defined in named namespaces
static class AppVersion
#pragma warning restore S3903 // Types should be defined in named namespaces
{
    /// <summary>
    /// Globale Version für den Client.
    /// </summary>
    internal const string VERSION = "2026.01.14.114";
}
