using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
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
            catch (AggregateException)
            {
            }
            if (host.HasExited || DateTime.Now > until)
            {
                Dispose();
                throw new InvalidOperationException("the site did not start");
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

    // A member of company coNo with its limits in class 01, whose password is "pw".
    public void AddMember(string userId, string coNo = "001", int level = 4, double xynd = 10000, double xyndyy = 0,
        int unpass = 0, string classId = "00010001", double dz = 2000, double dd = 10, double dx = 5000)
    {
        Sql($@"INSERT INTO SystemUsers (UserId, UserName, UserPassword, CoNo, UserLevel, MoneyName, RateMoney, xynd, xyndyy,
                enddate, IpAddress, unpass, PercentNumA, PercentNumB, PercentNumC, PercentNumD, class_id)
            VALUES ('{userId}', '{userId}', '{StoredPassword(userId, "pw")}', '{coNo}', {level}, 'RMB', 1, {xynd}, {xyndyy},
                '2099-12-31', '', {unpass}, 8, 0, 0, 0, '{classId}');
            INSERT INTO TmClassUser VALUES ('{userId}', '01', {dz}, {dd}, {dx});");
    }

    // What the site stores as a password: DES (CBC, PKCS7, the key as IV) of id + password + "1", three digits a byte.
    public static string StoredPassword(string id, string password)
    {
        byte[] key = Encoding.ASCII.GetBytes("01234567");
        byte[] text = Encoding.UTF8.GetBytes(id + password + "1");
        return string.Concat(DES.Create().CreateEncryptor(key, key).TransformFinalBlock(text, 0, text.Length).Select(b => b.ToString("000")));
    }

    public static int FreePort()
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
