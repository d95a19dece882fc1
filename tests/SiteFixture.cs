using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Security.Tests;

// Starts the site as host/start.sh does, on free loopback ports, over a copy of src/ whose database is made fresh
// from the schema file and the tests' own rows (TestRows.sql).
public sealed class SiteFixture : IDisposable
{
    public readonly HttpClient Http;
    readonly string site;
    readonly string database;
    readonly Process host;

    public SiteFixture()
    {
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        site = Directory.CreateTempSubdirectory("security-site-").FullName;
        foreach (string file in Directory.GetFiles(Path.Combine(root, "src")))
        {
            File.Copy(file, Path.Combine(site, Path.GetFileName(file)));
        }
        Directory.CreateDirectory(Path.Combine(site, "App_Data"));
        database = Path.Combine(site, "App_Data", "Security.db");
        Sql(File.ReadAllText(Path.Combine(root, "src", "App_Data", "Security.sql")) +
            File.ReadAllText(Path.Combine(root, "tests", "TestRows.sql")));

        int port = FreePort();
        host = Process.Start(new ProcessStartInfo("bash", [Path.Combine(root, "host", "start.sh"), site, port.ToString(), FreePort().ToString()]));
        Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromMinutes(2) };
        for (DateTime until = DateTime.Now.AddMinutes(3); ; Thread.Sleep(500))
        {
            try
            {
                if (Http.GetAsync("GetServerName.aspx").Result.IsSuccessStatusCode) break;
            }
            catch (AggregateException) when (DateTime.Now < until && !host.HasExited)
            {
            }
        }
    }

    public string Get(string path) => Http.GetStringAsync(path).Result;

    // Posts the page's form back with its hidden fields and the given ones, as a browser does.
    public HttpResponseMessage PostBack(string path, params (string Name, string Value)[] fields)
    {
        var form = Regex.Matches(Get(path), @"<input type=""hidden"" name=""([^""]+)"" id=""[^""]*"" value=""([^""]*)""")
            .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)))
            .Concat(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
        return Http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
    }

    // Runs SQL on the site's database with the sqlite3 shell and returns what it prints.
    public string Sql(string sql)
    {
        var shell = Process.Start(new ProcessStartInfo("sqlite3", ["-cmd", ".timeout 10000", database])
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        });
        shell.StandardInput.Write(sql);
        shell.StandardInput.Close();
        string output = shell.StandardOutput.ReadToEnd();
        string error = shell.StandardError.ReadToEnd();
        shell.WaitForExit();
        return shell.ExitCode == 0 ? output.Trim() : throw new InvalidOperationException(error);
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        host.Kill(true);
        host.WaitForExit();
        Directory.Delete(site, true);
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
}
