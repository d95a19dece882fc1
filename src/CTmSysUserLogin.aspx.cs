/*
 * Records a user login or logout event sent as query-string values and answers with a
 * '#'-delimited text line that carries the caller's host address. Page_Load first calls the stored
 * procedure P_CTmSysUserLoginAdd on one OleDb connection. Only if that call reports one affected
 * row does it read the CTmSysUser row for the given key. If no row exists, it inserts one;
 * otherwise the stored Userlongin value picks the reply. Any database or other exception is turned
 * into a "UserLogin-Error#" reply, and the connection is closed in finally.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;

public partial class CTmSysUserLogin : System.Web.UI.Page
{
    /// <summary>
    /// Created fresh on each request in Page_Load and shared by all three commands, which run one
    /// after another on it.
    /// </summary>
    private OleDbConnection myConnection; 
    protected void Page_Load(object sender, EventArgs e)
    { 
        // The connection string comes from application state under "MySqlConn"; this line sits
        // outside the try block, so a failure here is not turned into an error reply.
        myConnection = new OleDbConnection(Application["MySqlConn"].ToString());

        try
        {
 
            OleDbCommand myCom = new OleDbCommand("P_CTmSysUserLoginAdd", myConnection);
            myCom.CommandType = CommandType.StoredProcedure;

            OleDbParameter paramUserId = new OleDbParameter("@aUserId", OleDbType.VarChar,250);
            paramUserId.Value = Request.QueryString["aUserId"];
            myCom.Parameters.Add(paramUserId);

            OleDbParameter paramUserNo = new OleDbParameter("@aUserNo", OleDbType.VarChar, 50);
            paramUserNo.Value = Request.QueryString["aUserNo"];
            myCom.Parameters.Add(paramUserNo);

            OleDbParameter paramuserIp = new OleDbParameter("@auserIp", OleDbType.VarChar, 50);
            string strHostAddress = Request.UserHostAddress;
            // Without auserIp only the server-seen address is stored; with it both are joined, so
            // host A and auserIp B give "A/B".
            if (Request.QueryString["auserIp"] == null)
            {
                paramuserIp.Value = strHostAddress;
            }
            else
            {
                paramuserIp.Value = strHostAddress + "/" + Request.QueryString["auserIp"];
            }
            myCom.Parameters.Add(paramuserIp);

            OleDbParameter paramUserKey = new OleDbParameter("@auserKey", OleDbType.VarChar, 50);
            paramUserKey.Value = Request.QueryString["auserKey"];
            myCom.Parameters.Add(paramUserKey);

            OleDbParameter paramsysClass = new OleDbParameter("@asysClass", OleDbType.VarChar, 50);
            paramsysClass.Value = Request.QueryString["asysClass"];
            myCom.Parameters.Add(paramsysClass);

            OleDbParameter paramlongin = new OleDbParameter("@aUserlongin", OleDbType.VarChar, 50);
            paramlongin.Value = Request.QueryString["aUserlongin"];
            myCom.Parameters.Add(paramlongin);

            myConnection.Open(); 
            // Any result other than exactly one affected row skips the lookup and writes no reply
            // text at all.
            if (myCom.ExecuteNonQuery() == 1)
            { 
                OleDbCommand myCommand = new OleDbCommand("SELECT cstr(Userlongin) as Userlongin,  userKey, UserId, sysClass  FROM CTmSysUser where userKey = @userKey", myConnection);
                myCommand.Parameters.Add("@userKey", OleDbType.VarChar, 50);
                // A missing auserKey reads as null, so it is swapped for DBNull to pass a database
                // null.
                myCommand.Parameters["@userKey"].Value = (object)Request.QueryString["auserKey"] ?? DBNull.Value;
                // ExecuteScalar returns the first column of the first row, which is
                // cstr(Userlongin), so the cast to String holds; with no matching row it returns
                // null.
                String Userlongin = (String)myCommand.ExecuteScalar();
                // A null result means the key is not yet in CTmSysUser, so the row is created from
                // the same query values sent to the stored procedure.
                if (Userlongin == null)
                { 
                    String InsertStr = "INSERT INTO CTmSysUser  (userKey,UserId,   sysClass, Userlongin) VALUES (@userKey,@UserId,   @sysClass, @Userlongin) ";
                    OleDbCommand myicom = new OleDbCommand(InsertStr, myConnection);

                    myicom.Parameters.Add("@userKey", OleDbType.VarChar, 50); 
                    myicom.Parameters["@userKey"].Value = Request.QueryString["auserKey"]; 
 
                    myicom.Parameters.Add("@UserId", OleDbType.VarChar, 250);
                    myicom.Parameters["@UserId"].Value = Request.QueryString["aUserId"];

                    myicom.Parameters.Add("@sysClass", OleDbType.VarChar, 50);
                    myicom.Parameters["@sysClass"].Value = Request.QueryString["asysClass"];

                    myicom.Parameters.Add("@Userlongin", OleDbType.VarChar, 50);
                    myicom.Parameters["@Userlongin"].Value = Request.QueryString["aUserlongin"];

                    myicom.ExecuteNonQuery();
                    Response.Write("UserLogin-Ok#" + Request.UserHostAddress + "#");//新增用户
                }
                else
                    switch (Userlongin)
                    {
                        case "1":
                            Response.Write("UserLogin-Ok#" + Request.UserHostAddress + "#"); //登陆
                            break;
                        // Only a stored "2" produces the logout reply; "1" and every other value
                        // answer as a login.
                        case "2": 
                            Response.Write("UserLogOut-Ok#" + Request.UserHostAddress + "#");//退出
                            break;
                        default:
                            Response.Write("UserLogin-Ok#" + Request.UserHostAddress + "#");
                            break;
                    }
               
            }
            // Closing again in finally is harmless because Close on an already closed
            // OleDbConnection does nothing.
            myConnection.Close();
 
        }
        catch (OleDbException oleex)
        {
            // Single quotes in the message become spaces, so the error text sent back holds none;
            // this catch must come before the general Exception catch.
            Response.Write("UserLogin-Error#" + Request.UserHostAddress + "#" + oleex.Message.Replace("'", " "));
        }
        catch (Exception ex)
        {
            Response.Write("UserLogin-Error#" + Request.UserHostAddress + "#" + ex.Message.Replace("'", " "));
        }
        finally
        {
            myConnection.Close();
        }
    }
}
