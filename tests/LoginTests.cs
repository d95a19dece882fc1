/*
 * Checks pages over plain HTTP. CTmSysUserLogin.aspx answers with a status word and the caller's
 * IP between # marks, and stores an unseen key in both CTmSysUser and CTmSysUserLogin.
 */
namespace Security.Tests;

[Collection("site")]
public class LoginTests(SiteFixture site)
{
    [Fact]
    public void NewKeyIsAddedWithItsLoginRecord()
    {
        string answer = site.Get("CTmSysUserLogin.aspx?aUserId=client1&aUserNo=no1&auserKey=key-new&asysClass=c1&aUserlongin=1");

        Assert.Equal("UserLogin-Ok#127.0.0.1#", answer);
        Assert.Equal("client1|c1|1", site.Sql("SELECT UserId, sysClass, Userlongin FROM CTmSysUser WHERE userKey = 'key-new';"));
        Assert.Equal("client1|no1|127.0.0.1|c1|1", site.Sql("SELECT UserId, UserNo, userIp, sysClass, Userlongin FROM CTmSysUserLogin WHERE userKey = 'key-new';"));
    }

    [Fact]
    public void KeyStoredAsLoggedOutAnswersLogOut()
    {
        // key-logged-out comes from the test rows, already stored as logged out, so the reply is
        // UserLogOut-Ok even with aUserlongin=1.
        Assert.Equal("UserLogOut-Ok#127.0.0.1#", site.Get("CTmSysUserLogin.aspx?aUserId=client2&auserKey=key-logged-out&aUserlongin=1"));
    }

    [Fact]
    public void GetServerNameShowsTheServersName()
    {
        Assert.Contains(Environment.MachineName, site.Get("GetServerName.aspx"));
    }

    [Fact]
    public void WebsessButton2ExpiresTheBrowsersCookies()
    {
        var response = site.PostBack("websess.aspx", ("Button2", "Button2"));

        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Button2", response.Content.ReadAsStringAsync().Result);
        // Expiry shows as a Set-Cookie for the session id carrying an expires attribute.
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith("ASP.NET_SessionId=") && cookie.Contains("expires="));
    }
}
