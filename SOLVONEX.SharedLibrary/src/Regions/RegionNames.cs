namespace SOLVONEX.SharedLibrary.Regions;

/// <summary>
/// Beschreibt die Konstanten der Regionsnamen, die
/// in dessen Region Ansichten angezeigt werden können.
/// </summary>
public static class RegionNames
{
    /// <summary>
    /// Beschreibt den Dialog-Bereich. Dies beherbergt alle Arten von sichtbaren Ansichten,
    /// die "moral" von Inhalten die diversen Modulen bereitgestellt werden.
    /// Es hilft, dass diverse Berechnungen, Findung von Datensätzen oder das
    /// Netzwerk separat durch die Repositories aufgerufen werden. Der Vorteil ist,
    /// dass der Client das ganze asychron Thread-sicher aufrufen kann. Dem Anwender gibt dies die Chance
    /// das ganze zwischendurch hinzuschauen, ob z.B. das Modul an sich hängt.
    /// </summary>
    public const string DIALOG_REGION = "DialogRegion";

    /// <summary>
    /// Beschreibt den Footer-Bereich.
    /// </summary>
    public const string FOOTER_REGION = "FooterRegion";

    /// <summary>
    /// Beschreibt den Header-Bereich.
    /// </summary>
    public const string HEADER_REGION = "HeaderRegion";

    /// <summary>
    /// Beschreibt den Hauptinhalt-Bereich.
    /// </summary>
    public const string MAIN_REGION = "MainRegion";

    /// <summary>
    /// Beschreibt den Menü-Bereich.
    /// </summary>
    public const string MENU_REGION = "MenuRegion";

    /// <summary>
    /// Beschreibt den oberen Überlagerungs-Bereich.
    /// </summary>
    public const string TOP_OVERLAY = "TopOverlay";
}
