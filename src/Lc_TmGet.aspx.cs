/*
 * Answers one request with per-number totals in a plain backtick-separated text reply. Page_Load
 * checks query-string credentials through sLongin, which also puts the group, company and current
 * draw number into session. Then, depending on tmclassid, it calls one or more loaders, which add
 * into the shared 50-slot array mTmDataJe. Those loaders are tmDataGet, tmPropertyGet, tm6XGet and
 * tmOtherGet, and each spreads one row's amount over a list of number slots. GettmStr serializes
 * the non-zero slots. Every loader reads session values through AddDrawParameters, so login must
 * succeed first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public partial class Lc_TmGet : System.Web.UI.Page
{
    /// <summary>
    /// Opened once in Page_Load and shared by sLongin, tmwinno and every loader, all of which
    /// assume it is already open.
    /// </summary>
    OleDbConnection myConnection;
    /// <summary>
    /// Holds the text of the latest failure. Loaders overwrite it, so when several fail the reply
    /// carries only the last message.
    /// </summary>
    string mMessagebox = "";
    /// <summary>
    /// True only when query-string tmGf is "2". It switches every loader from plain tmje sums to
    /// the PercentNumJe or PercentNumA weighted sums.
    /// </summary>
    bool mtmGf = false;
    /// <summary>
    /// Accumulator indexed by number slot 0 to 49. A parsed number outside that range throws inside
    /// a loader, which then returns false.
    /// </summary>
    double[] mTmDataJe = new double[50];

    /// <summary>
    /// Divisor for the share of a row's amount sent to slot 49 when vtmPl is set. With 40, an
    /// amount of 400 puts 10 into slot 49.
    /// </summary>
    const double mtmTypeDataPl = 40;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
            myConnection.Open();
            ClsEncrypt clsE = new ClsEncrypt();
            // Name and password are concatenated and encoded by ClsEncrypt.EncryptToNum with fixed
            // arguments. sLongin compares the result for equality with the stored pwd column.
            String User_Pwd = clsE.EncryptToNum(Request.QueryString["Username"] + Request.QueryString["UserPassword"], "01234567", "1");

            if (Request.QueryString["tmGf"] == "2")
            {
                mtmGf = true;
            }


            // sLongin fills Session class_id, CoNo and tmwinno, which AddDrawParameters binds into
            // every loader query, so no loader may run before it succeeds.
            if (sLongin(Request.QueryString["Username"], User_Pwd))
            {
                bool GettmDataget = true;
                string GettmData2;
                string vsearch;
                // With no tmclassid at all, only classes 01 and 41 are loaded, both in one grouped
                // query.
                if (Request.QueryString["tmclassid"] == null)
                {
                    if (!tmDataGet("tmclassid ='01' or tmclassid ='41'"))
                    {
                        GettmDataget = false;
                    }
                }
                else
                {
                    vsearch = Request.QueryString["tmclassid"];
                    // "all" runs every loader: classes 01 and 41, property classes 15 and 36, the
                    // tm6XGet table, and a fixed OR list of the remaining classes.
                    if (vsearch == "all")
                    {
                        if (!tmDataGet("tmclassid ='01' or tmclassid ='41'"))
                        {
                            GettmDataget = false;
                        }
                        if (!tmPropertyGet("Ta.tmclassid ='15' or Ta.tmclassid ='36'"))
                        {
                            GettmDataget = false;
                        }
                        if (!tm6XGet())
                        {
                            GettmDataget = false;
                        }

                        vsearch = "tmclassid ='02' or tmclassid ='03' or tmclassid ='04' or tmclassid ='21'  or tmclassid ='14' or tmclassid ='22' or tmclassid ='23'";
                        if (!tmOtherGet(vsearch))
                        {
                            GettmDataget = false;
                        }
                    }
                    else
                    {
                        // Here tmclassid is a dot-terminated code list such as "01.15.02.03.".
                        // IndexOf is only a substring test. Each handled code's "NN." token is
                        // stripped so that only unhandled codes reach the final OR clause.
                        if (vsearch.IndexOf("01") != -1 && vsearch.IndexOf("41") != -1)
                        {
                            vsearch = vsearch.Replace("01.", "");
                            vsearch = vsearch.Replace("41.", "");
                            if (!tmDataGet("tmclassid ='01' or tmclassid ='41'"))
                            {
                                GettmDataget = false;
                            }

                        }
                        else
                        {
                            if (vsearch.IndexOf("01") != -1)
                            {
                                vsearch = vsearch.Replace("01.", "");
                                if (!tmDataGet("tmclassid ='01'"))
                                {
                                    GettmDataget = false;
                                }
                            }
                            if (vsearch.IndexOf("41") != -1)
                            {
                                vsearch = vsearch.Replace("41.", "");
                                if (!tmDataGet("tmclassid ='41'"))
                                {
                                    GettmDataget = false;
                                }
                            }
                        }
                        // Code 20 goes to tm6XGet, which takes no filter because its query already
                        // fixes tmclassid to 20.
                        if (vsearch.IndexOf("20") != -1)
                        {
                            vsearch = vsearch.Replace("20.", "");
                            if (!tm6XGet())
                            {
                                GettmDataget = false;
                            }
                        }

                        if (vsearch.IndexOf("15") != -1)
                        {
                            vsearch = vsearch.Replace("15.", "");
                            if (!tmPropertyGet("Ta.tmclassid ='15'"))
                            {
                                GettmDataget = false;
                            }
                        }
                        if (vsearch.IndexOf("36") != -1)
                        {
                            vsearch = vsearch.Replace("36.", "");
                            if (!tmPropertyGet("Ta.tmclassid ='36'"))
                            {
                                GettmDataget = false;
                            }
                        }
                        string[] ts1;

                        // Continuing "01.15.02.03.": after 01 and 15 are stripped, "02.03." splits
                        // into "02", "03" and "". The empty token is skipped, giving " tmclassid
                        // ='02' or tmclassid ='03' or". Single quotes inside a code are doubled
                        // before embedding.
                        ts1 = vsearch.Split(new Char[] { '.' });
                        vsearch = "";
                        foreach (string s in ts1)
                        {

                            if (s != "")
                            {
                                Console.WriteLine(s);
                                vsearch = vsearch + " tmclassid ='" + s.Replace("'", "''") + "' or";
                            }
                        }
                        if (vsearch != "")
                        {
                            // This drops the trailing " or", three characters, leaving a valid OR
                            // expression for tmOtherGet.
                            vsearch = vsearch.Substring(0, vsearch.Length - 3);
                            if (!tmOtherGet(vsearch))
                            {
                                GettmDataget = false;
                            }
                        }

                    }
                }




                // Loaders keep running after one fails, but any failure turns the whole reply into
                // an error, and no partial totals are sent.
                if (GettmDataget)
                {
                    GettmData2 = GettmStr();

                    // An empty string means no slot in mTmDataJe received a non-zero amount.
                    if (GettmData2 == "")
                    {
                        mMessagebox = "提示信息！无特码下注金额！";
                        mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
                        Response.Write("TmData-Error`" + mMessagebox);

                    }
                    else
                    {
                        Response.Write("TmData-succeed`" + GettmData2);

                    }

                }
                else
                {
                    mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
                    Response.Write("TmData-Error`" + mMessagebox);

                }

            }
            else
            {
                mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
                Response.Write("Error-LoginUserPassword`" + mMessagebox);
            }
            // Clearing the session keeps the values set by sLongin and tmwinno from carrying over
            // to the next request in the same session.
            myConnection.Close();
            Session.Clear();
            Session.RemoveAll();
        }
        catch (System.Data.OleDb.OleDbException err)
        {
            // Loaders catch their own exceptions, so this handler sees OleDb failures from opening
            // the connection, sLongin or tmwinno. The connection is already assigned by then.
            myConnection.Close();
            mMessagebox = "提示信息！  " + err.Message.Replace("'", " ");
            mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
            Response.Write("TmData-Error`" + mMessagebox);
        }
        catch (System.Exception err)
        {
            // myConnection can still be null if reading the connection string fails before the
            // assignment.
            if (myConnection != null)
            {
                myConnection.Close();
            }
            // Single quotes become spaces, and the message is URL-encoded as UTF-8 before it
            // follows the backtick.
            mMessagebox = "错误信息！  " + err.Message.Replace("'", " ");
            mMessagebox = HttpUtility.UrlEncode(mMessagebox, System.Text.Encoding.UTF8);
            Response.Write("TmData-Error`" + mMessagebox);
        }

    }
    /// <summary>
    /// Builds "NN/amount." for each non-zero slot in index order. Slot 3 holding 250.6 and slot 49
    /// holding 12 give "03/251.49/12.".
    /// </summary>
    string GettmStr()
    {
        string GettmStrRtn;
        GettmStrRtn = "";
        int vC;
        vC = 0;
        Double vTmDataJe = 0;
        foreach (Double s in mTmDataJe)
        {
            vTmDataJe = s;
            if (vTmDataJe != 0)
            {
                // "00" pads the slot index to two digits, and "#" rounds the amount to a whole
                // number with no decimals.
                GettmStrRtn = GettmStrRtn + vC.ToString("00") + "/" + vTmDataJe.ToString("#") + ".";
            }
            vC++;
        }
        return GettmStrRtn;
    }
    bool tm6XGet()
    {
        try
        {

            string[,] tm6X;
            // Row 0 holds TmCombo and row 1 holds TmNo for up to 12 tmCombo rows. A thirteenth row
            // overflows the array, and the method returns false.
            tm6X = new string[2, 12];
            OleDbCommand myCommanda = new OleDbCommand("SELECT Tmid, TmNo , TmCombo  FROM tmCombo  WHERE TmCaption  ='tmproperty'  ORDER By Tmid ", myConnection);
            OleDbDataReader myReader;
            myReader = myCommanda.ExecuteReader();
            int vf;
            vf = 0;
            while (myReader.Read())
            {
                tm6X[0, vf] = myReader["TmCombo"].ToString();
                tm6X[1, vf] = myReader["TmNo"].ToString();
                vf++;
            }
            myReader.Close();
            string vsql;
            vsql = "";
            // In this mode the amount is Round(sum(tmje*PercentNumA)/10, 2) instead of the plain
            // sum.
            if (mtmGf)
            {
                vsql = "SELECT   TmTypeId,TmNoValue, Round(Sum(v_tmWin.tmje*v_tmWin.PercentNumA)/10,2) as tmje   FROM v_tmwin WHERE  (ManageOver=0 AND ManageDelete=0)  AND tmDateNo = ? and CoNo = ? and (tmclassid ='20') and class_id like ? group by tmDateNo,TmClassId,TmTypeId,TmNoValue  ORDER BY TmTypeId ";


            }
            else
            {
                vsql = "SELECT   TmTypeId,TmNoValue, sum(tmje) as tmje   FROM v_tmwin WHERE  (ManageOver=0 AND ManageDelete=0)  AND tmDateNo = ? and CoNo = ? and (tmclassid ='20') and class_id like ? group by tmDateNo,TmClassId,TmTypeId,TmNoValue  ORDER BY TmTypeId ";
            }
            OleDbDataAdapter myCommand = new OleDbDataAdapter(vsql, myConnection);
            AddDrawParameters(myCommand.SelectCommand);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "tmWin");
            for (int i = 0; i < myDataSet.Tables["tmWin"].Rows.Count; i++)
            {
                DataRow myRow = myDataSet.Tables["tmWin"].Rows[i];

                string vtmTypeNoArray;
                vtmTypeNoArray = "";
                // For type 552, TmNoValue lists names separated by semicolons. Starting from the
                // fixed twelve-name list, each listed name is removed, so the row counts for the
                // names not listed.
                if (myRow["TmTypeId"].ToString() == "552")
                {
                    vtmTypeNoArray = myRow["TmNoValue"].ToString();

                    char[] delimiter = new char[] { ';' };
                    string[] vtmTypeNoArray2;
                    vtmTypeNoArray2 = vtmTypeNoArray.Split(delimiter);
                    vtmTypeNoArray = "鼠;牛;虎;兔;龙;蛇;马;羊;猴;鸡;狗;猪;";
                    foreach (string s in vtmTypeNoArray2)
                    {
                        if (s.Trim() != "")
                        {
                            vtmTypeNoArray = vtmTypeNoArray.Replace(s.Trim() + ";", "");
                        }
                    }
                }
                else
                {
                    vtmTypeNoArray = myRow["TmNoValue"].ToString();
                }

                // Each name followed by ";" is replaced with its TmNo string from tm6X, turning
                // the name list into a dot-separated number list.
                for (vf = 0; vf < 12; vf++)
                {
                    vtmTypeNoArray = vtmTypeNoArray.Replace(tm6X[0, vf] + ";", tm6X[1, vf]);
                }

                bool vtmPl;
                char[] delimiter2 = new char[] { '.' };
                int vzs;
                vzs = 0;
                double vtmje, vtmje100;
                vtmje = 0;
                vtmje100 = 0;

                string[] ts1;

                ts1 = vtmTypeNoArray.Split(delimiter2);
                // A dot-terminated list splits into one extra empty element, so vzs is the number
                // count. For example, 24 numbers give 25 elements and vzs is 24.
                vzs = ts1.GetLength(0) - 1;
                vtmPl = true;
                if (vtmPl)
                {
                    // For a row of 400 over 24 numbers, 400/40 = 10 goes to slot 49 and the
                    // remaining 390/24 = 16.25 goes to each listed number.
                    vtmje = double.Parse(myRow["tmje"].ToString()) / mtmTypeDataPl;
                    mTmDataJe[49] = mTmDataJe[49] + vtmje;
                    vtmje100 = (double.Parse(myRow["tmje"].ToString()) - vtmje) / vzs;
                }
                else
                {
                    vtmje100 = double.Parse(myRow["tmje"].ToString()) / vzs;
                }
                // Empty tokens are skipped, and each other token is parsed as the slot index it
                // adds to.
                foreach (string s in ts1)
                {
                    if (s.Trim() != "")
                    {
                        mTmDataJe[int.Parse(s)] = mTmDataJe[int.Parse(s)] + vtmje100;
                    }
                }
            }


            return true;
        }
        catch (System.Data.OleDb.OleDbException err)
        {
            mMessagebox = "提示信息！  " + err.Message.Replace("'", " ");
            return false;
        }
        catch (System.Exception err)
        {
            mMessagebox = "错误信息！  " + err.Message.Replace("'", " ");
            return false;
        }
    }

    /// <summary>
    /// Gets each row's number list from TmType.TmTypeValue, joined on company and type id. A row
    /// sends a 1/40 share to slot 49 only when its own list contains "49.".
    /// </summary>
    bool tmPropertyGet(string vtmclassid)
    {
        try
        {
            string vsql;
            vsql = "";
            if (mtmGf)
            {
                vsql = "SELECT   Ta.TmTypeId as TmTypeId, sum(Ta.PercentNumJe) as tmje,TmType.TmTypeValue as TmTypeValue  FROM v_tmwinChipSum AS Ta INNER JOIN TmType  ON (TmType.CoNo = Ta.CoNo) AND  TmType.TmTypeId = Ta.TmTypeId WHERE  Ta.tmDateNo = ? and Ta.CoNo = ? and (" + vtmclassid + ")  and Ta.class_id like ? group by Ta.tmDateNo,Ta.TmClassId,Ta.tmNo,Ta.TmTypeId , TmType.TmTypeValue ORDER BY Ta.TmTypeId ";
            }
            else
            {
                vsql = "SELECT   Ta.TmTypeId as TmTypeId, sum(Ta.tmje) as tmje,TmType.TmTypeValue as TmTypeValue  FROM v_tmwinChipSum AS Ta INNER JOIN TmType  ON (TmType.CoNo = Ta.CoNo) AND  TmType.TmTypeId = Ta.TmTypeId WHERE  Ta.tmDateNo = ? and Ta.CoNo = ? and (" + vtmclassid + ")  and Ta.class_id like ? group by Ta.tmDateNo,Ta.TmClassId,Ta.tmNo,Ta.TmTypeId , TmType.TmTypeValue ORDER BY Ta.TmTypeId ";
            }
            OleDbDataAdapter myCommand = new OleDbDataAdapter(vsql, myConnection);
            AddDrawParameters(myCommand.SelectCommand);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "tmWin");
            for (int i = 0; i < myDataSet.Tables["tmWin"].Rows.Count; i++)
            {
                DataRow myRow = myDataSet.Tables["tmWin"].Rows[i];

                bool vtmPl;
                vtmPl = false;
                string vtmTypeNoArray;
                vtmTypeNoArray = myRow["TmTypeValue"].ToString();
                // For the list "01.13.25.37.49." with amount 500, slot 49 gets 12.5. The remaining
                // 487.5 is split 97.5 each over all five numbers, so slot 49 receives both parts.
                if (vtmTypeNoArray.IndexOf("49.") != -1)
                {
                    vtmPl = true;
                }


                char[] delimiter2 = new char[] { '.' };
                int vzs;
                vzs = 0;
                double vtmje, vtmje100;
                vtmje = 0;
                vtmje100 = 0;

                string[] ts1;

                ts1 = vtmTypeNoArray.Split(delimiter2);
                vzs = ts1.GetLength(0) - 1;
                if (vtmPl)
                {
                    vtmje = double.Parse(myRow["tmje"].ToString()) / mtmTypeDataPl;
                    mTmDataJe[49] = mTmDataJe[49] + vtmje;
                    vtmje100 = (double.Parse(myRow["tmje"].ToString()) - vtmje) / vzs;
                }
                else
                {
                    vtmje100 = double.Parse(myRow["tmje"].ToString()) / vzs;
                }

                foreach (string s in ts1)
                {
                    if (s.Trim() != "")
                    {
                        mTmDataJe[int.Parse(s)] = mTmDataJe[int.Parse(s)] + vtmje100;
                    }
                }
            }
            return true;
        }
        catch (System.Data.OleDb.OleDbException err)
        {
            mMessagebox = "提示信息！  " + err.Message.Replace("'", " ");
            return false;
        }
        catch (System.Exception err)
        {
            mMessagebox = "错误信息！  " + err.Message.Replace("'", " ");
            return false;
        }
    }





    /// <summary>
    /// Maps each TmTypeId to a fixed dot-terminated number list and spreads the row's amount over
    /// it. vtmPl starts true, so types that do not clear it also send a 1/40 share to slot 49.
    /// </summary>
    bool tmOtherGet(string vtmclassid)
    {
        try
        {
            string vsql;
            vsql = "";
            if (mtmGf)
            {
                vsql = "SELECT   TmTypeId, sum(PercentNumJe) as tmje  FROM v_tmwinChipSum WHERE  tmDateNo = ? and CoNo = ? and (" + vtmclassid + ") and class_id like ? group by tmDateNo,TmClassId,tmNo,TmTypeId  ORDER BY tmclassid,TmTypeId ";
            }
            else
            {
                vsql = "SELECT   TmTypeId, sum(tmje) as tmje  FROM v_tmwinChipSum WHERE  tmDateNo = ? and CoNo = ? and (" + vtmclassid + ") and class_id like ? group by tmDateNo,TmClassId,tmNo,TmTypeId  ORDER BY tmclassid,TmTypeId ";
            }

            OleDbDataAdapter myCommand = new OleDbDataAdapter(vsql, myConnection);
            AddDrawParameters(myCommand.SelectCommand);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "tmWin");
            for (int i = 0; i < myDataSet.Tables["tmWin"].Rows.Count; i++)
            {
                DataRow myRow = myDataSet.Tables["tmWin"].Rows[i];

                bool vtmPl;
                vtmPl = true;

                string vtmTypeNoArray;
                vtmTypeNoArray = "";

                // An id not listed here leaves the list empty. Only the slot-49 share is then
                // added, because no token survives to receive the divided remainder.
                switch (myRow["TmTypeId"].ToString())
                {
                    case "52":
                        vtmTypeNoArray = "01.03.05.07.09.11.13.15.17.19.21.23.25.27.29.31.33.35.37.39.41.43.45.47.";
                        break;
                    case "53":
                        vtmTypeNoArray = "02.04.06.08.10.12.14.16.18.20.22.24.26.28.30.32.34.36.38.40.42.44.46.48.";
                        break;
                    case "54":
                        vtmTypeNoArray = "25.26.27.28.29.30.31.32.33.34.35.36.37.38.39.40.41.42.43.44.45.46.47.48.";
                        break;
                    case "55":
                        vtmTypeNoArray = "01.02.03.04.05.06.07.08.09.10.11.12.13.14.15.16.17.18.19.20.21.22.23.24.";
                        break;
                    case "56":
                        vtmTypeNoArray = "01.03.05.07.09.10.12.14.16.18.21.23.25.27.29.30.32.34.36.38.41.43.45.47.";
                        break;
                    case "57":
                        vtmTypeNoArray = "02.04.06.08.11.13.15.17.19.20.22.24.26.28.31.33.35.37.39.40.42.44.46.48.";
                        break;

                    case "2101":
                        vtmTypeNoArray = "01.07.13.19.23.29.35.45.";
                        break;
                    case "2102":
                        vtmTypeNoArray = "02.08.12.18.24.30.34.40.46.";
                        break;
                    case "2103":
                        vtmTypeNoArray = "29.30.34.35.40.45.46.";
                        break;
                    case "2104":
                        vtmTypeNoArray = "01.02.07.08.12.13.18.19.23.24.";
                        break;
                    case "2105":
                        vtmTypeNoArray = "05.11.17.21.27.33.39.43.";
                        break;
                    case "2106":
                        vtmTypeNoArray = "06.16.22.28.32.38.44.";
                        break;
                    case "2107":
                        vtmTypeNoArray = "27.28.32.33.38.39.43.44.";
                        break;
                    case "2108":
                        vtmTypeNoArray = "05.06.11.16.17.21.22.";
                        break;
                    case "2109":
                        vtmTypeNoArray = "03.09.15.25.31.37.41.47.";
                        break;
                    case "2110":
                        vtmTypeNoArray = "04.10.14.20.26.36.42.48.";
                        break;
                    case "2111":
                        vtmTypeNoArray = "25.26.31.36.37.41.42.47.48.";
                        break;
                    case "2112":
                        vtmTypeNoArray = "03.04.09.10.14.15.20.";
                        break;


                    // The cases from here on clear vtmPl, so the whole amount is divided evenly.
                    // For example, type 2401 with an amount of 100 gives 20 to each of its five
                    // numbers.
                    case "62":
                        vtmTypeNoArray = "01.02.07.08.12.13.18.19.23.24.29.30.34.35.40.45.46.";
                        vtmPl = false;
                        break;
                    case "63":
                        vtmTypeNoArray = "05.06.11.16.17.21.22.27.28.32.33.38.39.43.44.49.";
                        vtmPl = false;
                        break;
                    case "64":
                        vtmTypeNoArray = "03.04.09.10.14.15.20.25.26.31.36.37.41.42.47.48.";
                        vtmPl = false;
                        break;

                    case "2401":
                        vtmTypeNoArray = "01.11.21.31.41.";
                        vtmPl = false;
                        break;
                    case "2402":
                        vtmTypeNoArray = "02.12.22.32.42.";
                        vtmPl = false;
                        break;
                    case "2403":
                        vtmTypeNoArray = "03.13.23.33.43.";
                        vtmPl = false;
                        break;
                    case "2404":
                        vtmTypeNoArray = "04.14.24.34.44.";
                        vtmPl = false;
                        break;
                    case "2405":
                        vtmTypeNoArray = "05.15.25.35.45.";
                        vtmPl = false;
                        break;
                    case "2406":
                        vtmTypeNoArray = "06.16.26.36.46.";
                        vtmPl = false;
                        break;
                    case "2407":
                        vtmTypeNoArray = "07.17.27.37.47.";
                        vtmPl = false;
                        break;
                    case "2408":
                        vtmTypeNoArray = "08.18.28.38.48.";
                        vtmPl = false;
                        break;
                    case "2409":
                        vtmTypeNoArray = "09.19.29.39.49.";
                        vtmPl = false;
                        break;
                    case "2410":
                        vtmTypeNoArray = "10.20.30.40.";
                        vtmPl = false;
                        break;

                    case "2501":
                        vtmTypeNoArray = "01.02.03.04.05.06.07.08.09.";
                        vtmPl = false;
                        break;
                    case "2502":
                        vtmTypeNoArray = "10.11.12.13.14.15.16.17.18.19.";
                        vtmPl = false;
                        break;
                    case "2503":
                        vtmTypeNoArray = "20.21.22.23.24.25.26.27.28.29.";
                        vtmPl = false;
                        break;
                    case "2504":
                        vtmTypeNoArray = "30.31.32.33.34.35.36.37.38.39.";
                        vtmPl = false;
                        break;
                    case "2505":
                        vtmTypeNoArray = "40.41.42.43.44.45.46.47.48.49.";
                        vtmPl = false;
                        break;
                }


                char[] delimiter2 = new char[] { '.' };
                int vzs;
                vzs = 0;
                double vtmje, vtmje100;
                vtmje = 0;
                vtmje100 = 0;

                string[] ts1;

                ts1 = vtmTypeNoArray.Split(delimiter2);
                vzs = ts1.GetLength(0) - 1;
                if (vtmPl)
                {
                    vtmje = double.Parse(myRow["tmje"].ToString()) / mtmTypeDataPl;
                    mTmDataJe[49] = mTmDataJe[49] + vtmje;
                    vtmje100 = (double.Parse(myRow["tmje"].ToString()) - vtmje) / vzs;
                }
                else
                {
                    vtmje100 = double.Parse(myRow["tmje"].ToString()) / vzs;
                }

                foreach (string s in ts1)
                {
                    if (s.Trim() != "")
                    {
                        mTmDataJe[int.Parse(s)] = mTmDataJe[int.Parse(s)] + vtmje100;
                    }
                }


            }

            return true;
        }
        catch (System.Data.OleDb.OleDbException err)
        {
            mMessagebox = "提示信息！  " + err.Message.Replace("'", " ");
            return false;
        }
        catch (System.Exception err)
        {
            mMessagebox = "错误信息！  " + err.Message.Replace("'", " ");
            return false;
        }
    }


    /// <summary>
    /// Rows are grouped by TmnoValue, and each amount is added whole to the slot equal to that
    /// value, with no splitting and no slot-49 share.
    /// </summary>
    bool tmDataGet(string vtmclassid)
    {
        try
        {
            string vsql;
            vsql = "";
            if (mtmGf)
            {
                // Under mtmGf the summed column is PercentNumJe instead of tmje. The grouping and
                // order stay the same.
                vsql = "SELECT   TmnoValue, sum(PercentNumJe) as tmje ,  sum(TmTypePlJe)/sum(tmje)  as tmtypepl  FROM v_tmwinChipSum WHERE  tmDateNo = ? and CoNo = ? and (" + vtmclassid + ") and class_id like ? group by tmDateNo,TmnoValue  ORDER BY TmnoValue ";
            }
            else
            {
                vsql = "SELECT   TmnoValue, sum(tmje) as tmje ,  sum(TmTypePlJe)/sum(tmje)  as tmtypepl  FROM v_tmwinChipSum WHERE  tmDateNo = ? and CoNo = ? and (" + vtmclassid + ") and class_id like ? group by tmDateNo,TmnoValue  ORDER BY TmnoValue ";
            }

            OleDbDataAdapter myCommand = new OleDbDataAdapter(vsql, myConnection);
            AddDrawParameters(myCommand.SelectCommand);
            DataSet myDataSet = new DataSet();
            myCommand.Fill(myDataSet, "tmWin");
            for (int i = 0; i < myDataSet.Tables["tmWin"].Rows.Count; i++)
            {
                DataRow myRow = myDataSet.Tables["tmWin"].Rows[i];
                mTmDataJe[Int32.Parse(myRow["TmnoValue"].ToString())] = mTmDataJe[int.Parse(myRow["TmnoValue"].ToString())] + double.Parse(myRow["tmje"].ToString());
            }
            return true;
        }
        catch (System.Data.OleDb.OleDbException err)
        {
            mMessagebox = "提示信息！  " + err.Message.Replace("'", " ");
            return false;
        }
        catch (System.Exception err)
        {
            mMessagebox = "错误信息！  " + err.Message.Replace("'", " ");
            return false;
        }
    }




    /// <summary>
    /// Looks up a level-0 admin by id and encoded password. On success it stores the session values
    /// the loaders need and then loads the current draw number.
    /// </summary>
    bool sLongin(String vUsername, String vUserPassword)
    {
        OleDbDataAdapter oda = new OleDbDataAdapter("select class_id, AdminId, Adminname, pwd,CoNo, flag,  xynd,xyndyy, PercentNum,unpass, AdminLevel, AdminHelper FROM v_ManageAdmin_login where AdminLevel = 0 AND AdminId = ? and pwd = ?", myConnection);
        // The ?? "" makes a missing query-string value go out as an empty string rather than a
        // null parameter value.
        oda.SelectCommand.Parameters.AddWithValue("@AdminId", vUsername ?? "");
        oda.SelectCommand.Parameters.AddWithValue("@pwd", vUserPassword ?? "");
        DataSet ds = new DataSet();
        oda.Fill(ds, "ManageAdmin");
        if (ds.Tables["ManageAdmin"].Rows.Count == 0)
        {
            mMessagebox = "错误信息！用户名或密码错误，不能提交  ";
            return false;
        }
        DataRow myRow = ds.Tables["ManageAdmin"].Rows[0];
        // Only the first row is checked, and its AdminId must equal the supplied name exactly
        // under C#'s ordinal string comparison.
        if (myRow["AdminId"].ToString() == vUsername)
        {
            // An unpass value of "1" rejects the account before any session value is written.
            if ("1" == myRow["unpass"].ToString())
            {
                mMessagebox = "错误信息！用户帐号冻结，不能提交  ";
                return false;
            }
            // class_id is trimmed here because AddDrawParameters appends "%" to it for a prefix
            // LIKE match.
            Session["class_id"] = myRow["class_id"].ToString().Trim();
            Session["Manager"] = vUsername;
            Session["AdminId"] = myRow["AdminId"].ToString();
            Session["AdminName"] = myRow["Adminname"].ToString();
            Session["CoNo"] = myRow["CoNo"].ToString();
            tmwinno();
            return true;
        }
        mMessagebox = "错误信息！用户名或密码错误，不能提交  ";
        return false;
    }

    /// <summary>
    /// OleDb binds "?" placeholders by position, not by name. Every loader's SQL therefore lists
    /// tmDateNo, CoNo and class_id in this same order. A class_id of "0102" matches "0102" and any
    /// longer id starting with it.
    /// </summary>
    private void AddDrawParameters(OleDbCommand command)
    {
        command.Parameters.AddWithValue("@tmDateNo", Session["tmwinno"]);
        command.Parameters.AddWithValue("@CoNo", Session["CoNo"]);
        command.Parameters.AddWithValue("@class_id", Session["class_id"] + "%");
    }

    /// <summary>
    /// Reads only the first TmNoWin row for the session's CoNo. If there is none,
    /// Session["tmwinno"] stays unset, and the loaders bind that unset value as the draw number.
    /// </summary>
    void tmwinno()
    {
        OleDbCommand myCommand = new OleDbCommand("SELECT SysId, tmwinno, tmwindate,  tmwinName, tmwinmemo, tmwinstart, tmwinend, CoNo FROM TmNoWin where CoNo = ?", myConnection);
        myCommand.Parameters.AddWithValue("@CoNo", Session["CoNo"]);
        OleDbDataReader myReader;
        myReader = myCommand.ExecuteReader();
        if (myReader.Read())
        {
            Session["tmwinno"] = myReader["tmwinno"].ToString();
            Session["tmwindate"] = myReader["tmwindate"].ToString();
            Session["TmMessage"] = myReader["tmwinmemo"].ToString();
        }
        myReader.Close();

    }

}
