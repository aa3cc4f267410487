/*
 * Sends POST requests to the configured API, either with an optional JSON body or with a file as
 * multipart form data. Each call builds and disposes its own HttpClient, carrying the base address
 * and ApiKey header from IConfigService. Any exception is logged and turned into a 500 response,
 * so callers get a response object rather than an exception.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Extensions.Logging;

namespace ellenex.Stundenlisten.Services.Api;

[RegisterDependency<IApiService>(DependencyReuse.Transient)]
public class ApiService(IConfigService configService, ILogger<ApiService> logger) : IApiService
{
    public IConfigService ConfigService { get; } = configService;
    public ILogger<ApiService> Logger { get; } = logger;

    /// <summary>
    /// Relative request paths resolve against the base address by standard URI rules, so a base
    /// path without a trailing slash loses its last segment. When the 5-minute timeout expires, the
    /// call ends in TaskCanceledException, which the callers turn into a 500.
    /// </summary>
    private HttpClient CreateClient()
    {
        var baseAddress = new Uri(ConfigService.ApiBaseAddress);
        var handler = new HttpClientHandler()
        {
            ClientCertificateOptions = ClientCertificateOption.Manual
        };
        var client = new HttpClient(handler);
        client.Timeout = TimeSpan.FromMinutes(5);
        client.BaseAddress = baseAddress;
        client.DefaultRequestHeaders.UserAgent.ParseAdd("ellenex.Stundenliste/1.0 (+https://timesheets.example)");
        client.DefaultRequestHeaders.Add("ApiKey", ConfigService.ApiKey);

        return client;
    }

    /// <summary>
    /// Sends no body, because the generic overload attaches content only when it is not null.
    /// </summary>
    public Task <HttpResponseMessage> PostRequest(string request)
    {
        return PostRequest<object?>(request, null);
    }

    public async Task<HttpResponseMessage> PostRequest<TContent>(string request, TContent? content)
    {
        try
        {
            using var client = CreateClient();
            var httpRequest = new HttpRequestMessage(HttpMethod.Post, request);
            if (content is not null)
            {
                // Serialized with default System.Text.Json options, so property names keep their
                // C# casing.
                httpRequest.Content = new StringContent(JsonSerializer.Serialize(content), Encoding.UTF8, "application/json");
            }
            var response = await client.SendAsync(httpRequest);
            // Non-success status codes are returned unchanged and logged at Information level, not
            // as errors.
            Logger.LogInformation("PostRequest to api {ApiBaseUrl}/{Request} completed with status {StatusCode}", ConfigService.ApiBaseAddress, request, $"{(int)response.StatusCode} - {response.StatusCode.ToString()}");
            return response;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "PostRequest to api {ApiBaseUrl}/{Request} failed", ConfigService.ApiBaseAddress, request);
            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
    }

    public async Task<HttpResponseMessage> PostFile(string request, string filePath)
    {
        try
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
            if (!fi.Exists)
            {
                // A missing file gets a 400 response without the API being contacted.
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            using var client = CreateClient();
            var httpRequest = new HttpRequestMessage(HttpMethod.Post, request);
            // The whole file is read into memory and sent in the form field named file, under the
            // file's own name.
            var byteArrayContent = new ByteArrayContent(await File.ReadAllBytesAsync(filePath));
            var content = new MultipartFormDataContent();
            content.Add(byteArrayContent, "file", fi.Name);
            httpRequest.Content = content;

            var response = await client.SendAsync(httpRequest);
            Logger.LogInformation("PostFile to api {ApiBaseUrl}/{Request} completed with status {StatusCode}", ConfigService.ApiBaseAddress, request, $"{(int)response.StatusCode} - {response.StatusCode.ToString()}");
            return response;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "PostFile to api {ApiBaseUrl}/{Request} failed", ConfigService.ApiBaseAddress, request);
            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
    }
}
