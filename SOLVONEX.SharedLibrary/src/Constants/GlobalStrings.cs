/*
 * Holds the German status texts that the loading dialog shows while data is read or written.
 */
namespace SOLVONEX.SharedLibrary.Constants;

/// <summary>
/// globale String-Variablen
/// </summary>
public static class GlobalStrings
{
    /// <summary>
    /// Default message of each IDataService.ExecuteAsyncOperation overload.
    /// </summary>
    public const string LOADING_MESSAGE = "Laden der Daten ...";
    
    public const string SAVING_MESSAGE = "Speichern der Daten...";
}
