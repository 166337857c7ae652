using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelmeTix.Data;
using SelmeTix.Engine.Engines;

namespace SelmeTix.WebAdmin.Tests;

/// <summary>
/// The admin site as Startup joins it, on a temporary SQLite file, with a temporary folder under
/// $DataDirectory$ for the CSV files of the tests.
/// </summary>
public class AdminSite : WebApplicationFactory<Program>
{
    public readonly string TempDir = Directory.CreateTempSubdirectory("selmetix-admin-").FullName;
    public readonly string DataFolder = "admin-tests-" + Guid.NewGuid().ToString("N");
    public string DataPath => Path.Combine(FileQueryHelper.DataDirectory(), DataFolder);

    public AdminSite() => Directory.CreateDirectory(DataPath);

    private HttpClient _admin;
    private string _token;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ConnectionStrings:DefaultConnection"] = $"Data Source={Path.Combine(TempDir, "selmetix.db")}",
            ["Logger:File"] = Path.Combine(TempDir, "admin.log"),
        }));
    }

    public string AdminPassword => Services.GetRequiredService<IConfiguration>()["AdminPassword"];

    public HttpClient NewClient() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// A client signed in as the seeded admin through the login page.
    /// </summary>
    public HttpClient Admin
    {
        get
        {
            if (_admin == null)
            {
                var client = NewClient();
                var login = SignIn(client, "admin", AdminPassword).Result;
                Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
                _admin = client;
            }
            return _admin;
        }
    }

    public static async Task<HttpResponseMessage> SignIn(HttpClient client, string user, string password)
    {
        var page = await client.GetStringAsync("/Identity/Account/Login");
        return await client.PostAsync("/Identity/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["UserName"] = user,
            ["Password"] = password,
            ["__RequestVerificationToken"] = Token(page),
        }));
    }

    public static string Token(string html) => Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

    /// <summary>
    /// GETs as the admin, following redirects, and gives the page; a failure status throws.
    /// </summary>
    public async Task<string> Get(string url)
    {
        var response = await Admin.GetAsync(url);
        while (response.StatusCode == HttpStatusCode.Redirect)
            response = await Admin.GetAsync(response.Headers.Location);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Posts form fields as the admin, with the antiforgery token of the signed-in session.
    /// </summary>
    public async Task<HttpResponseMessage> Post(string url, params (string, string)[] fields)
    {
        _token ??= Token(await Get("/"));
        var form = fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)).Append(new("__RequestVerificationToken", _token));
        return await Admin.PostAsync(url, new FormUrlEncodedContent(form));
    }

    public async Task<HttpResponseMessage> Post(string url, HttpContent content)
    {
        _token ??= Token(await Get("/"));
        content.Headers.Add("RequestVerificationToken", _token);
        return await Admin.PostAsync(url, content);
    }

    /// <summary>
    /// Reads the stored state with a fresh context, as the next request would see it.
    /// </summary>
    public T Db<T>(Func<AppDbContext, T> read)
    {
        using var scope = Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        if (Directory.Exists(TempDir)) Directory.Delete(TempDir, true);
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<AdminSite>
{
}
