/*
 * Queries Lc_TmGet.aspx as an admin and checks the per-number totals it returns after a backtick
 * as number/amount entries, each ending in '.'. An admin sees members whose class_id starts with
 * its own, as 0009 covers 00090001. The helpers write admins, bet types and bets straight into the
 * database, each admin with password pw.
 */
namespace Security.Tests;

[Collection("site")]
public class ReportTests(SiteFixture site)
{
    string Report(string adminId, string query = "", string password = "pw") =>
        System.Net.WebUtility.UrlDecode(site.Get($"Lc_TmGet.aspx?Username={adminId}&UserPassword={password}{query}"));

    void AddAdmin(string adminId, string classId, int level = 0) =>
        site.Sql($@"INSERT INTO ManageAdmin (AdminId, Adminname, pwd, CoNo, class_id, PercentNum, AdminLevel)
            VALUES ('{adminId}', '{adminId}', '{SiteFixture.StoredPassword(adminId, "pw")}', '001', '{classId}', 10, {level});");

    void AddType(int typeId, string classId, string value) =>
        site.Sql($@"INSERT INTO TmType (TmTypeId, CoNo, TmClassId, TmTypeName, TmTypeValue, TmTypeCaption, TmTypePl)
            VALUES ({typeId}, '001', '{classId}', '{value}', '{value}', '{value}', 40);");

    void AddBet(string userId, int typeId, string noValue, double amount) =>
        site.Sql($@"INSERT INTO tmWin (tmDateNo, TmTypeId, TmNoValue, tmje, TmTypePl, CoNo, UserId, PercentNumA)
            VALUES ('2026001', {typeId}, '{noValue}', {amount}, 40, '001', '{userId}', 8);");

    static string Numbers(Func<int, double> amount) =>
        string.Concat(Enumerable.Range(0, 50).Where(n => amount(n) != 0).Select(n => $"{n:00}/{amount(n)}."));

    [Fact]
    public void BetsOfClasses01And41AddUpOnEachNumber()
    {
        AddAdmin("boss", "0009");
        site.AddMember("under9", classId: "00090001");
        AddType(4105, "41", "05");
        AddBet("under9", 5, "05", 100);
        AddBet("under9", 4105, "05", 50);
        AddBet("under9", 7, "07", 30);

        // The 100 on type 5 and the 50 on class-41 type 4105, both for 05, add to 150; 07 keeps
        // its own 30.
        Assert.Equal("TmData-succeed`05/150.07/30.", Report("boss"));
    }

    [Fact]
    public void GroupedBetsSpreadOverTheirNumbers()
    {
        AddAdmin("spread", "0008");
        site.AddMember("under8", classId: "00080001");
        AddType(1501, "15", "01.02.03.49.");
        AddBet("under8", 1501, "01.02.03.49.", 440);
        AddType(2001, "20", "鼠;牛;虎;兔;龙;蛇;");
        AddBet("under8", 2001, "鼠;牛;虎;兔;龙;蛇;", 960);
        AddType(552, "20", "鼠;牛;虎;兔;龙;蛇;");
        AddBet("under8", 552, "鼠;牛;虎;兔;龙;蛇;", 2000);
        AddType(52, "02", "单");
        AddBet("under8", 52, "单", 960);
        int[] sixZodiacs = [2, 3, 4, 5, 6, 7, 14, 15, 16, 17, 18, 19, 26, 27, 28, 29, 30, 31, 38, 39, 40, 41, 42, 43];

        Assert.Equal("TmData-succeed`01/107.02/107.03/107.49/118.", Report("spread", "&tmclassid=15."));
        // Numbers already drops zero amounts, so the n == 0 case keeps 00 out of the expected
        // reply.
        Assert.Equal("TmData-succeed`" + Numbers(n => n == 0 ? 0 : n == 49 ? 24 + 50 + 78 : sixZodiacs.Contains(n) ? 39 : 78),
            Report("spread", "&tmclassid=20."));
        Assert.Equal("TmData-succeed`" + Numbers(n => n == 49 ? 24 : n % 2 == 1 ? 39 : 0), Report("spread", "&tmclassid=02."));
    }

    [Fact]
    public void TmGf2GivesTheAdminsShareOfItsOwnMembersOnly()
    {
        AddAdmin("share", "0006");
        site.AddMember("under6", classId: "00060001");
        site.AddMember("outside", classId: "00050001");
        AddBet("under6", 5, "05", 100);
        AddBet("outside", 6, "06", 100);

        // The member under 0005 is outside this admin's 0006, so its bet on 06 does not appear.
        Assert.Equal("TmData-succeed`05/80.", Report("share", "&tmGf=2"));
    }

    [Fact]
    public void NoBetsAndBadLoginsAreErrors()
    {
        AddAdmin("idle", "0004");
        AddAdmin("lower", "0003", level: 1);

        // This admin has no members, so there are no bet amounts to report.
        Assert.Equal("TmData-Error`提示信息！无特码下注金额！", Report("idle"));
        Assert.StartsWith("Error-LoginUserPassword`错误信息！用户名或密码错误", Report("idle", password: "bad"));
        // An admin with AdminLevel 1 gets the same login error as a wrong password, even with the
        // right one.
        Assert.StartsWith("Error-LoginUserPassword`错误信息！用户名或密码错误", Report("lower"));
    }
}
