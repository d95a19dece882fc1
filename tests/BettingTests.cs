/*
 * Places bets through Lc_Tmpl.aspx with the member's credentials in the query string, then checks
 * the reply text and the rows left in tmWin, SystemUsers and TmType. Each tmData entry is a
 * two-digit number followed by its amount and ends in '.', so 01100.02050. bets 100 on 01 and 50
 * on 02.
 */
namespace Security.Tests;

[Collection("site")]
public class BettingTests(SiteFixture site)
{
    /// <summary>
    /// The page URL-encodes its reply, so the reply is decoded before comparing.
    /// </summary>
    string Bet(string userId, string tmData, string password = "pw") =>
        System.Net.WebUtility.UrlDecode(site.Get($"Lc_Tmpl.aspx?Username={userId}&UserPassword={password}&tmData={tmData}"));

    [Fact]
    public void AcceptedBetIsRecordedAtTheOddsOfTheMembersLevelAndUsesCredit()
    {
        site.AddMember("bettor", level: 2);

        Assert.StartsWith("TmData-succeed~", Bet("bettor", "01100.02050."));
        Assert.Equal("1|100.0|41.0\n2|50.0|41.0", site.Sql("SELECT TmTypeId, tmje, TmTypePl FROM tmWin WHERE UserId = 'bettor' ORDER BY TmTypeId;"));
        // Credit used, xyndyy, rises from 0 by the 100 + 50 staked.
        Assert.Equal("150.0", site.Sql("SELECT xyndyy FROM SystemUsers WHERE UserId = 'bettor';"));
    }

    [Fact]
    public void RefusedBetsLeaveNoRows()
    {
        site.AddMember("frozen", unpass: 1);
        site.AddMember("late", coNo: "002");
        // Credit is 1000 with 950 used, leaving 50. Together with the rows below (100 on 03, 300
        // on 04), this leaves 200 - 100 = 100 on number 03 and 500 - 400 = 100 for the class.
        site.AddMember("limited", xynd: 1000, xyndyy: 950, dz: 200, dx: 500);
        site.AddMember("unpriced");
        site.Sql("UPDATE TmType SET TmTypePl = NULL WHERE CoNo = '001' AND TmTypeId = 48;");
        site.Sql(@"INSERT INTO tmWin (tmDateNo, TmTypeId, tmje, TmTypePl, CoNo, UserId) VALUES
            ('2026001', 3, 100, 42, '001', 'limited'), ('2026001', 4, 300, 42, '001', 'limited');");

        Assert.StartsWith("Error-LoginUserPassword~错误信息！用户名或密码错误", Bet("limited", "01100.", password: "bad"));
        Assert.StartsWith("Error-LoginUserPassword~错误信息！用户帐号冻结", Bet("frozen", "01100."));
        Assert.StartsWith("TmData-Error~提交数失败 已封盘", Bet("late", "01100."));
        Assert.Equal("TmData-Error~单注金额小于最低限额！不能提交--07  当前最低限额为:10", Bet("limited", "075."));
        Assert.Equal("TmData-Error~单注金额大于限额！不能提交--当前码（03）可用额度为：100", Bet("limited", "03150."));
        Assert.Equal("TmData-Error~单项金额大于限额！不能提交--  当前可用额度为:100", Bet("limited", "05150."));
        Assert.Equal("TmData-Error~信誉额度金额超限！不能提交--  当前可用额度为:50", Bet("limited", "0660."));
        Assert.Equal("TmData-Error~提交数失败 金额无效", Bet("limited", "08-5."));
        // Number 47 is priced, but the null odds on 48 refuse the whole submission, so neither
        // entry is recorded.
        Assert.StartsWith("TmData-Error~错误信息！", Bet("unpriced", "47100.48100."));
        // The 2 rows are the ones inserted directly above; none of the refused bets added a row.
        Assert.Equal("2", site.Sql("SELECT count(*) FROM tmWin WHERE UserId IN ('frozen', 'late', 'limited', 'unpriced');"));
    }

    [Fact]
    public void OddsFallOnceTheBetsOnANumberPassTmTypeAutoJe()
    {
        site.AddMember("auto");
        site.Sql("UPDATE TmType SET TmTypeAutoJe = 300, TmTypeAutoPl = 1 WHERE CoNo = '001' AND TmTypeId = 30;");

        // This 400 bet is recorded at 42, and it lifts the total past 300, so the 10 that follows
        // is recorded at 41.
        Assert.StartsWith("TmData-succeed~", Bet("auto", "30400."));
        Assert.StartsWith("TmData-succeed~", Bet("auto", "3010."));
        Assert.Equal("42.0\n41.0", site.Sql("SELECT TmTypePl FROM tmWin WHERE UserId = 'auto' ORDER BY sysid;"));
    }
}
