namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Dienst für die Kommunikation mit der Schnittstelle
/// </summary>
public interface IApiService
{
    /// <summary>
    /// Asynchrone Anfrage an die Schnittstelle senden 
    /// </summary>
    /// <param name="request"> Die Anfrage </param>
    /// <returns>Awaiter</returns>
    Task<HttpResponseMessage> PostRequest(string request);

    /// <summary>
    /// Asynchrone Anfrage mit Inhalt an die Schnittstelle senden 
    /// </summary>
    /// <param name="request"> Die Anfrage </param>
    /// <param name="content"> Der Inhalt </param>
    /// <returns>Awaiter</returns>
    Task<HttpResponseMessage> PostRequest<TContent>(string request, TContent content);

    /// <summary>
    /// Sendet eine Datei an die Schnittstelle
    /// </summary>
    /// <param name="request">Die Anfrage</param>
    /// <param name="filePath">Die Datei</param>
    /// <returns>Awaiter</returns>
    Task<HttpResponseMessage> PostFile(string request, string filePath);
}
