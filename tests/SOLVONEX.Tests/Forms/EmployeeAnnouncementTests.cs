using System.Net;
using System.Net.Sockets;
using ellenex.Stundenlisten.Services.Api;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Shell.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.Forms;
using SOLVONEX.UI.Views.Modules.Forms.Views;
using SOLVONEX.UI.Views.Modules.Forms.Views.EmployeeAnnouncement;
using Xunit;

namespace SOLVONEX.Tests.Forms;

/// <summary>
/// The API's base address and key as ConfigService.ReadDbSettings takes them from SYS_Settings.
/// </summary>
public record ApiSettings(string ApiBaseAddress, string ApiKey) : IConfigService
{
    /// <summary>
    /// The remaining members report no connection string and a current client.
    /// </summary>
    public string ConnectionString => null;
    public bool HasConnectionString => false;
    public bool IsClientOutOfDate => false;
    /// <summary>
    /// The continuation runs at once and synchronously, with true.
    /// </summary>
    public void ContinueInitialized(Action<bool> continuationAction) => continuationAction(true);
}

/// <summary>
/// A web API on 127.0.0.1 that answers every request with the given status and keeps the requests.
/// </summary>
public sealed class Api : IDisposable
{
    /// <summary>
    /// HttpListener prefixes must end with "/", which is why BaseAddress carries a trailing slash.
    /// </summary>
    private readonly HttpListener _listener = new();

    public Api(HttpStatusCode status = HttpStatusCode.OK)
    {
        BaseAddress = $"http://127.0.0.1:{FreePort()}/";
        _listener.Prefixes.Add(BaseAddress);
        _listener.Start();
        // Only one context is taken, so the server answers the first request only. Request
        // completes with that request.
        Request = Task.Run(async () =>
        {
            var context = await _listener.GetContextAsync();
            context.Response.StatusCode = (int)status;
            // Closing the response sends the status to the client. The request object is still
            // returned so its method, URL and headers can be checked.
            context.Response.Close();
            return context.Request;
        });
    }

    public string BaseAddress { get; }

    public Task<HttpListenerRequest> Request { get; }

    public static int FreePort()
    {
        // Port 0 lets the system pick a free port. It is released again before the caller uses it.
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return port;
    }

    public HttpListenerRequest Received()
    {
        // Fails the test if no request arrives within 10 seconds.
        Assert.True(Request.Wait(10000), "no request arrived");
        return Request.Result;
    }

    public void Dispose() => _listener.Close();
}

public class ApiServiceTests
{
    [Fact]
    public async Task PostRequestSendsPathQueryAndKeyAndReturnsTheAnswer()
    {
        // Accepted (202) is used instead of OK so the assert shows that the server's own status is
        // passed back.
        using var api = new Api(HttpStatusCode.Accepted);
        var service = new ApiService(new ApiSettings(api.BaseAddress, "geheim"), NullLogger<ApiService>.Instance);

        var response = await service.PostRequest("/Mail/sendEmployeeAnnouncement?employeeId=5");

        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        var request = api.Received();
        // The key travels in an "ApiKey" header. The path and the query arrive unchanged.
        Assert.Equal(("POST", "/Mail/sendEmployeeAnnouncement", "?employeeId=5", "geheim"), (request.HttpMethod, request.Url!.AbsolutePath, request.Url.Query, request.Headers["ApiKey"]));
    }

    [Fact]
    public async Task UnreachableServerGives500()
    {
        // Nothing listens on the port FreePort returned. The call must yield a 500 response rather
        // than throw.
        var service = new ApiService(new ApiSettings($"http://127.0.0.1:{Api.FreePort()}/", "geheim"), NullLogger<ApiService>.Instance);

        Assert.Equal(HttpStatusCode.InternalServerError, (await service.PostRequest("/Mail/sendEmployeeAnnouncement?employeeId=5")).StatusCode);
    }
}

public class EmployeeAnnouncementTests
{
    /// <summary>
    /// Navigation requests are dropped, so the forms view needs no regions.
    /// </summary>
    private sealed class NoRegions : IRegionManager
    {
        public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();
        public void RequestNavigate(string regionName, string source) { }
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) { }
    }

    /// <summary>
    /// Menu "Formulare" for the division manager (user 2): FormsViewVM navigated to, its first form
    /// selected; the mail goes to <paramref name="apiBaseAddress"/>.
    /// </summary>
    private static (FormsViewVM Forms, EmployeeAnnouncementViewVM Form, TestRepository Repository) Open(string apiBaseAddress = "http://127.0.0.1:1/")
    {
        // The context is not disposed here, because it lives on in the returned repository.
        var ctx = World.Create();
        // Tax type 3, relation type 2 and the file types 1, 2, 3 and 99 are the rows the form
        // offers and the save test expects: relation type 2 and file type 1 for the ID card.
        ctx.Add(new TY_S_EmployeeTaxTypes { TY_S_EmployeeTaxTypeID = 3, Name = "Netto/Brutto", ShortName = "NB", TaxType = "B" });
        ctx.Add(new TY_U_EmployeeRelationTypes { TY_U_EmployeeRelationTypeID = 2, Name = "Sofortmeldung" });
        foreach (var (id, name) in new[] { (1, "Ausweis"), (2, "Visum"), (3, "Zusatzblatt Visum"), (99, "Sonstiges") })
            ctx.Add(new TY_E_EmployeeFileTypes { TY_E_EmployeeFileTypeID = (short)id, FileType = name, Name = name, IsActive = true });
        ctx.SaveChanges();
        // The dictionaries are filled after SaveChanges, so they hold the rows just added.
        var repository = new TestRepository
        {
            Context = ctx,
            C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID),
            C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            TY_COM_FederalStates = ctx.TY_COM_FederalStates.ToDictionary(x => x.ShortName),
            E_Employees = ctx.E_Employees.ToDictionary(x => x.E_EmployeeID),
            TY_E_EmployeeFileTypes = ctx.TY_E_EmployeeFileTypes.ToDictionary(x => x.TY_E_EmployeeFileTypeID),
            TY_S_EmployeeTaxTypes = ctx.TY_S_EmployeeTaxTypes.ToDictionary(x => x.TY_S_EmployeeTaxTypeID),
        };
        var dataService = World.Service(ctx, repository);
        // The view models resolve these services through ServiceLocator. IApiService sends to
        // apiBaseAddress with key "geheim".
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IEventAggregator>(new EventAggregator()).AddSingleton(dataService)
            .AddSingleton<INavigationStatusService, NavigationStatusService>()
            .AddSingleton<IApiService>(new ApiService(new ApiSettings(apiBaseAddress, "geheim"), NullLogger<ApiService>.Instance)).BuildServiceProvider());
        var status = ServiceLocator.Current.GetInstance<INavigationStatusService>();
        // Setting the current user is asynchronous, so this waits until it completes.
        World.Wait<bool>(done => status.SetCurrentUser(ctx.U_Users.Find(2), done));

        var forms = new FormsViewVM(NullLogger.Instance, null, dataService, status, new NoRegions());
        forms.OnNavigatedTo(null);
        // The lookups come in on another thread; the form then starts an empty employee.
        Assert.True(SpinWait.SpinUntil(() => (forms.SelectedFormTypeItem?.ViewModel as EmployeeAnnouncementViewVM)?.SelectedEmployee != null, 10000));
        return (forms, (EmployeeAnnouncementViewVM)forms.SelectedFormTypeItem.ViewModel, repository);
    }

    private static string TempFile(string content)
    {
        // GetTempFileName already creates the file. Only one test here deletes its file.
        var path = Path.GetTempFileName();
        File.WriteAllText(path, content);
        return path;
    }

    // As SelectFile takes the chosen file.
    private static void Attach(FileItem item, string path) => (item.Path, item.FileName, item.FileSize) = (path, Path.GetFileName(path), new FileInfo(path).Length);

    [Fact]
    public void SavingStoresTheUnapprovedEmployeeWithRelationAndFilesAndAsksTheApiForTheMail()
    {
        using var api = new Api();
        var (forms, form, repository) = Open(api.BaseAddress);
        var employee = form.SelectedEmployee;
        (employee.LastName, employee.FirstName, employee.BirthName, employee.DateOfBirth) = ("Neu", "Nina", "Alt", new DateTime(1990, 5, 1));
        (employee.BirthCity, employee.BirthCountry, employee.Citizenship, employee.Gender) = ("Linz", "Österreich", "deutsch", "w");
        (employee.AddressStreet, employee.AddressZipCode, employee.AddressCity) = ("Hauptstr. 1", "80331", "München");
        employee.DateOfWorkStart = new DateTime(2026, 2, 1);
        employee.SelectedEmployeeTaxType = Assert.Single(form.EmployeeTaxTypes, x => x.TY_S_EmployeeTaxTypeID == 3);
        // Site 20 becomes the stored employee's C_ObjectID.
        forms.ObjectSelectorVM.AllObjects.Single(x => x.Child.C_ObjectID == 20).IsSelected = true;
        // Only the ID card slot gets a file, and the visa slots stay empty.
        Attach(employee.Files[0], TempFile("Ausweis beidseitig"));
        bool? saved = null;

        // saved is checked right after this call, so the callback must run before SaveAnnouncement
        // returns.
        form.SaveAnnouncement(result => saved = result);

        Assert.True(saved);
        // Clearing the tracker makes the reads below come from the database, not from the
        // instances the form saved.
        repository.Context.ChangeTracker.Clear();
        var stored = repository.Context.E_Employees.Single(x => x.LastName == "Neu");
        // An announced employee is stored unapproved, active and marked as added by announcement.
        Assert.Equal((false, true, true, 20, (short?)3, "Alt"), (stored.IsApproved, stored.AddedByAnnouncement, stored.IsActive, stored.C_ObjectID, stored.TY_S_EmployeeTaxTypeID, stored.BirthName));
        var relation = Assert.Single(repository.Context.U_EmployeeRelations.Where(x => x.E_EmployeeID == stored.E_EmployeeID));
        Assert.Equal((2, (short)2), (relation.U_UserID, relation.TY_U_EmployeeRelationTypeID));
        // The empty visa slots are left out.
        var file = Assert.Single(repository.Context.E_EmployeeFiles.Where(x => x.E_EmployeeID == stored.E_EmployeeID), x => x.TY_E_EmployeeFileTypeID == 1);
        var content = repository.Context.E_EmployeeFileContents.Single(x => x.E_EmployeeFileId == file.E_EmployeeFileId);
        // The content is stored as base64. 18 is the UTF-8 byte count of "Ausweis beidseitig": 7 +
        // 1 + 10.
        Assert.Equal(("Ausweis beidseitig", 18), (System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(content.FileContentBase64)), file.FileSize));
        Assert.Equal(stored.E_EmployeeID, form.AnnouncementHistory[0].E_EmployeeID);
        // The mail request carries the new employee's id. Received waits up to 10 seconds for it.
        Assert.Equal($"/Mail/sendEmployeeAnnouncement?employeeId={stored.E_EmployeeID}", api.Received().Url!.PathAndQuery);
    }

    [Fact]
    public void OnlyOnesOwnEarlierAnnouncementOfTheSameNameCountsAsDuplicate()
    {
        var (_, form, repository) = Open();
        (form.SelectedEmployee.LastName, form.SelectedEmployee.FirstName) = ("Muster", "Max");
        // Employee 1000 "Muster, Max" came in without an announcement.
        Assert.Null(form.FindEarlierAnnouncement());

        // These entries go straight into the repository's dictionary. Entry 1 has the same name
        // but token 1, and entry 2 has token 2 but a different first name, so neither counts.
        repository.E_Employees[1] = new E_Employees { LastName = "Muster", FirstName = "Max", AddedByAnnouncement = true, H_CreatedTokenID = 1 };
        repository.E_Employees[2] = new E_Employees { LastName = "Muster", FirstName = "Moritz", AddedByAnnouncement = true, H_CreatedTokenID = 2 };
        Assert.Null(form.FindEarlierAnnouncement());

        // With the same name and token 2, an inactive entry still counts.
        var earlier = repository.E_Employees[3] = new E_Employees { LastName = "Muster", FirstName = "Max", AddedByAnnouncement = true, H_CreatedTokenID = 2, IsActive = false };
        Assert.Same(earlier, form.FindEarlierAnnouncement());
    }

    [Fact]
    public void AnIdCardCountsOnlyAsAnExistingFileOfItsType()
    {
        var (_, form, _) = Open();
        var idCard = form.SelectedEmployee.Files[0];
        // An empty ID card slot is in error.
        Assert.True(idCard.IsError);
        Assert.False(form.HasFile(FileType.IdCard));

        var path = TempFile("Ausweis");
        Attach(idCard, path);
        Assert.True(form.HasFile(FileType.IdCard));
        Assert.False(idCard.IsError);

        // With another file type, the attached file no longer counts as an ID card.
        idCard.SelectedFileType = form.FileTypes.Single(x => x.FileType == FileType.Other);
        Assert.False(form.HasFile(FileType.IdCard));

        idCard.SelectedFileType = form.FileTypes.Single(x => x.FileType == FileType.IdCard);
        // The type is restored but the file is gone from disk, so it no longer counts.
        File.Delete(path);
        Assert.False(form.HasFile(FileType.IdCard));
    }
}
