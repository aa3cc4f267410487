namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für den Informationsaustausch
/// für die Einstellungen.
/// </summary>
public interface ISettingsService
{
    /// <summary>
    /// Ruft den letzten wählbaren Mandanten 
    /// ab oder legt diesen fest.
    /// </summary>
    string LastDatabase { get; set; }

    /// <summary>
    /// Ruft die letzte Firma in der Spartenmanagement-Auswertung ab oder legt diese fest.
    /// </summary>
    int? LastDevisionManagerCompany { get; set; }

    /// <summary>
    /// Ruft den letzten Manager in der Spartenmanagement-Auswertung ab oder legt diese fest.
    /// </summary>
    int? LastDevisionManagerUser { get; set; }

    /// <summary>
    /// Ruft den zuletzt gewählten Mitarbeiter ab
    /// oder legt diesen fest.
    /// </summary>
    int? LastEmployeeID { get; set; }

    /// <summary>
    /// Ruft den letzten festgelegten Monat ab
    /// oder legt diesen fest.
    /// </summary>
    short LastMonth { get; set; }

    /// <summary>
    /// Ruft die zuletzt gewählte Objektänderung ab
    /// oder legt diese fest.
    /// </summary>
    int? LastObject { get; set; }

    /// <summary>
    /// Ruft den Namen des aktuellen Benutzers im Client ab
    /// oder legt diesen fest.
    /// </summary>
    string LastUserLogin { get; set; }

    /// <summary>
    /// Ruft die zuletzt gewählten Spartenbeziehung ab
    /// oder legt diese fest.
    /// </summary>
    int LastWorkZone { get; set; }

    /// <summary>
    /// Ruft den letzten festgelegten Jahreswert ab
    /// oder legt diesen fest.
    /// </summary>
    short LastYear { get; set; }

    /// <summary>
    /// Legt fest, ob beim Neustart des Clients die Repositories geladen werden sollen
    /// Kaltstart/Heisstart
    /// </summary>
    bool Preload { get; set; }
}
