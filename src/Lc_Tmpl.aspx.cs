/*
 * Handles one request that logs a user in from query-string values and records stake amounts for
 * one class of play types, answering with a status prefix, a '~' and a URL-encoded message.
 * Page_Load calls sLongin, which loads the user row into Session and calls tmwinno to set the
 * current draw number and the open state. It then calls DataOver, which parses tmData into
 * mtmDataJe, runs DataCheck for the limits and DataButton for the inserts on one open connection,
 * and then calls SystemItemClass.Systme_AutoPl. The steps pass data through mtmDataJe,
 * mMessagebox, myConnection and Session keys, so they must run in this order.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

public partial class Lc_Tmpl : System.Web.UI.Page
{
    /// <summary>
    /// Indexed by the two-digit type code at the start of each tmData entry, and holds that entry's
    /// amount text; null means no amount for the type. A code of 50 or more makes the store throw,
    /// and DataOver reports that through its general Exception branch.
    /// </summary>
    private String[] mtmDataJe = new String[50];
    /// <summary>
    /// Text sent back after the status prefix; each step overwrites it, so the last step that wrote
    /// it decides the message.
    /// </summary>
    private string mMessagebox = "";

    /// <summary>
    /// Built per request in Page_Load. sLongin and tmwinno each open and close it themselves;
    /// DataOver keeps it open across DataCheck, DataButton and Systme_AutoPl.
    /// </summary>
    private OleDbConnection myConnection;
    protected void Page_Load(object sender, EventArgs e)
    {
        //获客户端IP
        string ClientIP = Request.UserHostAddress;
        // DataButton writes this value into the IpAddress column of each inserted row.
        Session["ClientIP_User"] = ClientIP;

        // Application["MySqlConn"] must be set at application level before this page is used.
        myConnection = new System.Data.OleDb.OleDbConnection(Application["MySqlConn"].ToString());
        // Get Username And UserPasswords Value

        ClsEncrypt mClsEncrypt = new ClsEncrypt();
        // The value checked as UserPassword is derived from the username and password
        // concatenated, so it only matches a stored value derived from the same pair in the same
        // way.
        string UserPassword = mClsEncrypt.EncryptToNum(Request.QueryString["Username"] + Request.QueryString["UserPassword"], "01234567", "1");

        // sLongin fills the Session keys (UserId, CoNo, UserLevelPl, tmwinno, TmStop) that
        // DataOver and its helpers read, so it has to run first.
        bool LoginSuccess = sLongin(Request.QueryString["Username"], UserPassword);
        if (LoginSuccess == true) //用户登录验证正确
        {
            string tmData =Request.QueryString["tmData"]; //下注内容
     
            // DataOver returns true only when the window is open, every entry parses, every limit
            // passes and the transaction commits.
            if (DataOver(tmData))   //下注内容
            {
                //// 返回成功
                mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
                // The prefix carries the outcome and the text after '~' is the message,
                // URL-encoded as UTF-8 so the non-ASCII text survives the response.
                Response.Write("TmData-succeed~" + mMessagebox);
            }
            else
            {
                //// 返回错误
                mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
                Response.Write("TmData-Error~" + mMessagebox);
            }
        }
        else //用户登录验证错误
        {
            mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
            // The message here comes from sLongin: no matching user, a case mismatch on the name,
            // or a frozen account.
            Response.Write("Error-LoginUserPassword~" + mMessagebox);
        }

    }

    private Boolean DataOver(string vtmData)
    {
        try
        {
            // TmStop is set by tmwinno: "wait" before the start time, "stop" at or after the end
            // time. sLongin sets "play" first, so if TmNoWin has no row for the company the state
            // stays "play".
            if (Session["TmStop"].ToString() != "play")
            {
                mMessagebox = "提交数失败 已封盘不能提交";
                return false;
            }

            char[] tmp = { '.' };
            // Entries are separated by '.', so an amount cannot contain a decimal point. For
            // example, "0150.02100" gives type 01 with 50 and type 02 with 100.
            String[] tmDataAl = vtmData.Split(tmp);
            int Tmtype = 0;
            foreach (string tm in tmDataAl)
            {
                // Blank pieces are skipped, such as the empty string left by a trailing '.'.
                if (tm.Trim() != "")
                {
                    // An entry shorter than two characters, or one with a non-numeric prefix,
                    // throws here and is reported through the general Exception branch.
                    Tmtype = int.Parse(tm.Substring(0, 2));
                    double tmJe = double.Parse(tm.Substring(2));
                    // double.Parse accepts the culture's NaN and infinity symbols, so these are
                    // rejected here together with negative amounts.
                    if (double.IsNaN(tmJe) || double.IsInfinity(tmJe) || tmJe < 0)
                    {
                        mMessagebox = "提交数失败 金额无效";
                        return false;
                    }
                    // The original text is stored and parsed again later. A repeated code keeps
                    // only its last amount: "0150.0170" stores 70 for type 01.
                    mtmDataJe[Tmtype] = tm.Substring(2);
                }
            }


            // A single open connection serves the three steps below, and every exit path closes it
            // again.
            myConnection.Open();
            // 检查 各项金额 是否超出信用额度

            if (!DataCheck("01")) //投注验证
            {
                myConnection.Close();
                return false;
            }

            if (!DataButton("01")) //投注处理
            {
                myConnection.Close();
                return false;
            }
            //实时统计 这个投注总量
            SystemItemClass SItem = new SystemItemClass();
            SItem.Systme_AutoPl("01", Session["CoNo"].ToString(), myConnection);

            myConnection.Close();
            mMessagebox = "提示信息！金额提交完成！请在下注状况中核对！";
            return true;
        }
        catch (OleDbException ex)
        {
            // Close does nothing on a connection that is already closed, so this is harmless when
            // the failure came from Open itself.
            myConnection.Close();
            mMessagebox = "提示信息！  " + ex.Message.Replace("'", " ");
            return false;
        }
        catch (Exception ex)
        {
            myConnection.Close();
            mMessagebox = "错误信息！  " + ex.Message.Replace("'", " ");
            return false;
        }


    }

    /// <summary>
    /// Loads the class's play types for the company, inserts one tmWin row for each type that has
    /// an amount, adds the inserted total to SystemUsers.xyndyy, and does all of it inside one
    /// transaction.
    /// </summary>
    private Boolean DataButton(string tmClassId)
    {
        OleDbTransaction myTrans = null;
        try
        {
            // Session["UserLevelPl"] from sLongin supplies level-specific rate columns aliased as
            // TmTypePl and TmTypePla, so the code below reads the same column names for every
            // level.
            OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(
                "SELECT  TmTypeId,TmTypeName,TmTypeValue,TmTypeCaption, " + Session["UserLevelPl"].ToString() +
                ", TmClassId " +
                " FROM v_Tmtype " +
                " WHERE tmClassId = ? and  cono = ? ORDER By TmTypeCaption ",
            myConnection);
            myDataAdapter.SelectCommand.Parameters.AddWithValue("?", tmClassId);
            myDataAdapter.SelectCommand.Parameters.AddWithValue("?", Session["CoNo"]);
            DataSet myDataSet = new DataSet();
            // Fill runs before BeginTransaction. Once a local transaction is pending, OleDb
            // rejects any command on the connection that has no Transaction set.
            myDataAdapter.Fill(myDataSet, "v_TmtypeUser"); //用户级别玩法表
            myTrans = myConnection.BeginTransaction();

            int Tmtype = 0;
            double TmAllMoneyIn = 0;
            for (int ii1 = 0; ii1 < myDataSet.Tables["v_TmtypeUser"].Rows.Count; ii1++)
            {
                DataRow myDataRow = myDataSet.Tables["v_TmtypeUser"].Rows[ii1];
                // TmTypeCaption uses the same numbering as the tmData codes: a caption of "01"
                // gives 1 and matches entry "0150". Codes with no row here are never inserted.
                Tmtype = int.Parse(myDataRow["TmTypeCaption"].ToString());
                if (mtmDataJe[Tmtype] != null)
                {

                    string InsertSql = "Insert into tmWin (tmDateNo, TmTypeId, tmnouser, tmno,TmNoValue , tmnoMemo, tmje, TmTypePl, TmTypePla,cono, UserId,IpAddress,UserLevel,PercentNumD,PercentNumC,PercentNumB,PercentNumA  ) VALUES (" +
                    "? ,? ,3 ,? ,? ,? ,? ,? ,? ,? ,? ,? ,? ,? ,? ,? ,?)";
                    OleDbCommand myDataCommandins = new OleDbCommand(InsertSql, myConnection);
                    myDataCommandins.Parameters.AddWithValue("?", Session["tmwinno"]);
                    myDataCommandins.Parameters.AddWithValue("?", myDataRow["TmTypeId"]);
                    myDataCommandins.Parameters.AddWithValue("?", myDataRow["TmTypeName"]);
                    myDataCommandins.Parameters.AddWithValue("?", myDataRow["TmTypeValue"]);
                    myDataCommandins.Parameters.AddWithValue("?", myDataRow["TmTypeName"]);
                    myDataCommandins.Parameters.AddWithValue("?", double.Parse(mtmDataJe[Tmtype]));
                    // The rate is rounded to three decimals with midpoints going away from zero,
                    // so 1.9865 becomes 1.987.
                    myDataCommandins.Parameters.AddWithValue("?", Math.Round(decimal.Parse(myDataRow["TmTypePl"].ToString()), 3, MidpointRounding.AwayFromZero));
                    myDataCommandins.Parameters.AddWithValue("?", myDataRow["TmTypePla"]);
                    myDataCommandins.Parameters.AddWithValue("?", Session["cono"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["UserId"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["ClientIP_User"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["UserTmLevel"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["PercentNumD"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["PercentNumC"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["PercentNumB"].ToString());
                    myDataCommandins.Parameters.AddWithValue("?", Session["PercentNumA"].ToString());
                    myDataCommandins.Transaction = myTrans;
                    int myreturn = myDataCommandins.ExecuteNonQuery();
                    // Only rows the insert actually reports as written are added to the total that
                    // is charged against credit.
                    if (myreturn == 1)
                    {
                        TmAllMoneyIn = TmAllMoneyIn + double.Parse(mtmDataJe[Tmtype]);
                    }
                }
            }
            myDataSet.Clear();
            // When nothing was inserted, the credit update is skipped.
            if (TmAllMoneyIn > 0)
            {
                string updatesqlxyyd = "update SystemUsers  set xyndyy = xyndyy+ ?  where userid = ? ";
                OleDbCommand myDataCommandHgl = new OleDbCommand(updatesqlxyyd, myConnection);
                myDataCommandHgl.Parameters.AddWithValue("?", TmAllMoneyIn);
                myDataCommandHgl.Parameters.AddWithValue("?", Session["UserId"]);
                myDataCommandHgl.Transaction = myTrans;
                myDataCommandHgl.ExecuteNonQuery();
            }

            // Lowers the session's remaining credit by the same total that was added to xyndyy.
            Session["UserTmXynd"] = double.Parse(Session["UserTmXynd"].ToString()) - TmAllMoneyIn;
            // The commit applies the inserts and the credit update together.
            myTrans.Commit();

            return true;
        }

        catch (OleDbException ex)
        {
            // myTrans is still null when the failure happens before BeginTransaction, for example
            // in Fill, so there is nothing to roll back.
            if (myTrans != null)
            {
                myTrans.Rollback();
            }
            mMessagebox = "提示信息！  " + ex.Message.Replace("'", " ");
            return false;
        }
        catch (Exception ex)
        {
            if (myTrans != null)
            {
                myTrans.Rollback();
            }
            mMessagebox = "错误信息！  " + ex.Message.Replace("'", " ");
            return false;
        }


    }

    /// <summary>
    /// Each request gets a new page instance, so this starts at 0 and sums the amounts DataCheck
    /// accepts, for the user credit check.
    /// </summary>
    double MUserTmje = 0;
    /// <summary>
    /// Runs three checks in order: per-type minimum and remaining allowance, the class allowance,
    /// then the user's remaining credit. The first check that fails sets the message and returns
    /// false.
    /// </summary>
    private Boolean DataCheck(string tmClassId)
    {
        try
        {
            //检查这次提交数据的总额是否到了 用户的设置额度

            OleDbCommand myselect = new OleDbCommand("SELECT  TmTypeCaption,TmTypeName,  TmTypeDz, TmTypeDd ,(TmTypeDz- Tmje) as TmTypeDzA "+
                " FROM v_Tmtype_user WHERE tmClassId = ? and Userid = ? ORDER By TmTypeCaption ", myConnection);
            myselect.Parameters.AddWithValue("?", tmClassId);
            myselect.Parameters.AddWithValue("?", Session["UserId"]);
            OleDbDataReader myReader = myselect.ExecuteReader();
            double TmAllMoneyIn = 0;
            int Tmtype = 0;
            while (myReader.Read())
            {
                Tmtype = int.Parse(myReader["TmTypeCaption"].ToString());
                // Submitted codes whose type has no row for this user and class are not checked
                // here.
                if (mtmDataJe[Tmtype] != null)
                {
                    // The amount must be at least TmTypeDd. With TmTypeDd 10, an amount of 5 is
                    // rejected.
                    if (double.Parse(mtmDataJe[Tmtype]) < double.Parse(myReader["TmTypeDd"].ToString()))
                    {
                        mMessagebox = "单注金额小于最低限额！不能提交--" + myReader["TmTypeName"].ToString() +
                            "  当前最低限额为:" + myReader["TmTypeDd"].ToString();
                        myReader.Close();
                        return false;
                    }

                    // TmTypeDzA is TmTypeDz minus the amount already staked. With 1000 and 800 it
                    // is 200, so an amount of 300 is rejected.
                    if (double.Parse(mtmDataJe[Tmtype]) > double.Parse(myReader["TmTypeDzA"].ToString()))
                    {
                        mMessagebox = "单注金额大于限额！不能提交--当前码（" + myReader["TmTypeName"].ToString() + "）可用额度为：" +
                           myReader["TmTypeDzA"].ToString();
                        myReader.Close();
                        return false;
                    }

                    // Both totals grow by the same amount: the local one is compared with the
                    // class allowance and MUserTmje with the user's credit.
                    TmAllMoneyIn = TmAllMoneyIn + double.Parse(mtmDataJe[Tmtype]);
                    MUserTmje = MUserTmje + double.Parse(mtmDataJe[Tmtype]);
                }
            }
            myReader.Close();
            //检查这次提交数据的总额是第类型 用户的信用额度
            myselect = new OleDbCommand("SELECT  TmClassId, TmClassName,  (TmTypeDx-tmje) as TmTypeDxyy,UserId "+
                " FROM v_TmClass_user WHERE tmClassId = ? and Userid = ?  ", myConnection);
            myselect.Parameters.AddWithValue("?", tmClassId);
            myselect.Parameters.AddWithValue("?", Session["UserId"]);
            myReader = myselect.ExecuteReader();
            double TmAllTmClassIn = 0;
            while (myReader.Read())
            {
                // If several rows come back the last one wins; if none come back it stays 0, so
                // any positive total is rejected.
                TmAllTmClassIn = double.Parse(myReader["TmTypeDxyy"].ToString());
            }
            myReader.Close();
            // The class allowance is TmTypeDx minus the amount already staked. With 500 left, a
            // total of 600 fails.
            if (TmAllMoneyIn > TmAllTmClassIn)
            {
                mMessagebox = "单项金额大于限额！不能提交--  当前可用额度为:" + TmAllTmClassIn.ToString();
                return false;
            }

            //检查这次提交数据的总额是 用户的信用额度
            myselect = new OleDbCommand("select top 1   (xynd-xyndyy) as xynd From SystemUsers WHERE  Userid = ?  ", myConnection);
            myselect.Parameters.AddWithValue("?", Session["UserId"]);
            myReader = myselect.ExecuteReader();
            double TmUserIn = 0;
            while (myReader.Read())
            {
                // Remaining credit is xynd minus xyndyy; a missing user row leaves it at 0.
                TmUserIn = double.Parse(myReader["xynd"].ToString());
            }
            myReader.Close();
            if (MUserTmje > TmUserIn)
            {
                mMessagebox = "信誉额度金额超限！不能提交--  当前可用额度为:" + TmUserIn.ToString();
                return false;
            }

            return true;
        }
        catch (OleDbException ex)
        {
            mMessagebox = "提示信息！  " + ex.Message.Replace("'", " ");
            return false;
        }
        catch (Exception ex)
        {
            mMessagebox = "错误信息！  " + ex.Message.Replace("'", " ");
            return false;
        }
    }

    //用户登录验证
    private Boolean sLongin(String vUsername, String vUserPassword)
    {
        // The connection is closed again right after Fill because tmwinno opens it on its own.
        myConnection.Open();
        OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(
            "select top 1  UserId,username,CoNo, UserLevel,MoneyName,RateMoney,(xynd-xyndyy) as xynd,xyndyy,enddate,IpAddress,unpass, PercentNumD,PercentNumC,PercentNumB,PercentNumA From V_SystemUsers where UserId = ? and UserPassword = ?",
        myConnection);
        // A missing query value becomes an empty string, so both parameters always have a value.
        myDataAdapter.SelectCommand.Parameters.AddWithValue("?", vUsername ?? "");
        myDataAdapter.SelectCommand.Parameters.AddWithValue("?", vUserPassword ?? "");
        DataSet myDataSet = new DataSet();
        myDataAdapter.Fill(myDataSet, "SystemUsers");
        myConnection.Close();

        if (myDataSet.Tables["SystemUsers"].Rows.Count == 0)
        {
            mMessagebox = "错误信息！用户名或密码错误，不能提交  ";
            return false;
        }
        else
        {
            DataRow myDataRow = myDataSet.Tables["SystemUsers"].Rows[0];
            // C# string equality is case-sensitive, so a row returned for a differently cased name
            // is rejected here.
            if (myDataRow["UserId"].ToString() == vUsername)
            {
                // An unpass value of "1" marks a frozen account, and login stops before any
                // Session keys are set.
                if ("1" == myDataRow["unpass"].ToString())
                {
                    mMessagebox = "错误信息！用户帐号冻结，不能提交  ";
                    return false;
                }
                Session["Manager"] = vUsername;
                Session["UserId"] = myDataRow["UserId"].ToString();
                Session["UserName"] = myDataRow["UserName"].ToString();
                Session["CoNo"] = myDataRow["CoNo"].ToString();
                // The query already aliases xynd as xynd minus xyndyy, so this stores the
                // remaining credit.
                Session["UserTmXynd"] = myDataRow["xynd"].ToString();
                Session["UserTmXyndyy"] = myDataRow["xyndyy"].ToString();
                Session["UserTmLevel"] = myDataRow["UserLevel"].ToString();

                //number(3) default 0,  --级别:0=无限代理1=总代理 2=股东 3=代理商,4=会员
                switch (myDataRow["UserLevel"].ToString())
                {
                    // Levels 1, 2 and 3 select the _B, _C and _D rate columns; level 0 and any
                    // other value select the base columns.
                    case "0":
                        Session["UserLevelPl"] = "TmTypePl as TmTypePl,TmTypePla as TmTypePla";
                        break;
                    case "1":
                        Session["UserLevelPl"] = "TmTypePl_B as TmTypePl,TmTypePla_B as TmTypePla";
                        break;
                    case "2":
                        Session["UserLevelPl"] = "TmTypePl_C as TmTypePl,TmTypePla_C as TmTypePla";
                        break;
                    case "3":
                        Session["UserLevelPl"] = "TmTypePl_D as TmTypePl,TmTypePla_D as TmTypePla";
                        break;
                    default:
                        Session["UserLevelPl"] = "TmTypePl as TmTypePl,TmTypePla as TmTypePla";
                        break;
                }
                Session["MoneyName"] = myDataRow["MoneyName"].ToString();
                Session["RateMoney"] = myDataRow["RateMoney"].ToString();
                Session["PercentNumD"] = myDataRow["PercentNumD"].ToString();
                Session["PercentNumC"] = myDataRow["PercentNumC"].ToString();
                Session["PercentNumB"] = myDataRow["PercentNumB"].ToString();
                Session["PercentNumA"] = myDataRow["PercentNumA"].ToString();
                // This is the default before tmwinno runs; tmwinno overwrites it for each TmNoWin
                // row it reads.
                Session["TmStop"] = "play";
                Session["TmStopTime"] = "0";
                //当前期号
                tmwinno();
                return true;
            }
            else
            {
                mMessagebox = "错误信息！用户名或密码错误，不能提交。  ";
            return false;
            }

        }
    }

    //检索当前期号
    private void tmwinno()
    {
        OleDbCommand myDataCommand = new OleDbCommand("SELECT SysId, tmwinno, tmwindate,  tmwinName, tmwinmemo, tmwinstart, tmwinend, CoNo " +
            "FROM TmNoWin where CoNo = ?", myConnection);
        myDataCommand.Parameters.AddWithValue("?", Session["CoNo"]);
        // Open requires a closed connection, which sLongin guarantees by closing it before calling
        // this method.
        myConnection.Open();
        OleDbDataReader myReader = myDataCommand.ExecuteReader();
        // Every row overwrites the same Session keys, so the last row for the company wins.
        while (myReader.Read())
        {
            Session["tmwinno"] = myReader["tmwinno"].ToString();
            Session["tmwindate"] = myReader["tmwindate"].ToString();
            Session["tmwinstart"] = myReader["tmwinstart"].ToString();
            Session["tmwinend"] = myReader["tmwinend"].ToString();

            // The current time is taken in the time zone named by Application["TimeZone"] and
            // compared with the stored start and end times.
            DateTime dt_now = ClsGetNow.GetNowTimeZone(Application["TimeZone"].ToString());
            if (DateTime.Compare(dt_now, DateTime.Parse(Session["tmwinstart"].ToString())) < 0)
            {
                Session["TmStopTime"] = "0";
                Session["TmStop"] = "wait";
            }
            else if (DateTime.Compare(dt_now, DateTime.Parse(Session["tmwinend"].ToString())) >= 0)
            {
                Session["TmStopTime"] = "0";
                Session["TmStop"] = "stop";
            }
            else
            {
                TimeSpan dateDiff1 = DateTime.Parse(Session["tmwinend"].ToString()).Subtract(dt_now);
                // The cast truncates the remaining time: with the end at 20:00:00 and now
                // 19:58:30.5, the result is 89.
                long seconds1 = (long)(dateDiff1.TotalSeconds);
                Session["TmStop"] = "play";
                Session["TmStopTime"] = seconds1.ToString();
            }

            // The draw's memo text is kept in the session alongside the window state.
            Session["TmMessage"] = myReader["tmwinmemo"].ToString();
        }
        myReader.Close();
        myConnection.Close();
    }
}
