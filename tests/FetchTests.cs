/*
 * Posts a URL to WebGetHtmlTest.aspx and reads the fetched text or error back from the page's
 * textarea. It checks that a non-empty URL leaves an AutoexeOpenWin row tagged P3 holding that
 * text, and that an empty one leaves none; Default4.aspx only has to answer 200.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace Security.Tests;

[Collection("site")]
public class FetchTests(SiteFixture site)
{
    string Fetch(string url)
    {
        var response = site.PostBack("WebGetHtmlTest.aspx", ("TxtUrlWinNoInfo", url), ("TxtTimeout", "20000"), ("Button1", "Button1"));
        string page = response.Content.ReadAsStringAsync().Result;
        // Singleline lets the match span a multi-line page, and HtmlDecode undoes the textarea's
        // encoding.
        return WebUtility.HtmlDecode(Regex.Match(page, @"<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);
    }

    string LastSaved() => site.Sql("SELECT GameType || '|' || WinText FROM AutoexeOpenWin ORDER BY sysid DESC LIMIT 1;");

    [Fact]
    public void FetchedPageIsShownAndSaved()
    {
        string shown = Fetch(new Uri(site.Http.BaseAddress, "GetServerName.aspx").ToString());

        Assert.Contains(Environment.MachineName, shown);
        Assert.Equal("P3|" + shown.Trim(), LastSaved().Trim());
    }

    [Fact]
    public void FetchErrorIsShownAndSavedAndAnEmptyUrlSavesNothing()
    {
        // FreePort releases the port it finds, so nothing listens there, and the refused
        // connection yields a non-empty error message.
        string shown = Fetch($"http://127.0.0.1:{SiteFixture.FreePort()}/");

        Assert.NotEqual("", shown);
        Assert.Equal("P3|" + shown, LastSaved());
        string count = site.Sql("SELECT count(*) FROM AutoexeOpenWin;");
        // The row count taken before this call must not change.
        Fetch("");
        Assert.Equal(count, site.Sql("SELECT count(*) FROM AutoexeOpenWin;"));
    }

    [Fact]
    public void Default4RunsItsListings()
    {
        site.AddMember("listed");
        site.Sql("INSERT INTO tmWin (tmDateNo, TmTypeId, tmje, TmTypePl, CoNo, UserId) VALUES ('2026001', 9, 10, 42, '001', 'listed');");

        Assert.Equal(HttpStatusCode.OK, site.Http.GetAsync("Default4.aspx").Result.StatusCode);
    }
}
