// Stand-in for DevExpress.Xpf.Core's CompatibilitySettings and ThemeManager (DevExpress is not
// served by the registry): the stand-in has no themes, so there is nothing to preload.
namespace DevExpress.Xpf.Core;

public static class CompatibilitySettings
{
    public static bool AllowThemePreload { get; set; }
}

public static class ThemeManager
{
    public static string ActualApplicationThemeName { get; }

    public static Task PreloadThemeResourceAsync(string themeName) => Task.CompletedTask;
}
