/*
 * Holds four helper methods that load a database view into a local DataSet or DataTable. Each
 * method builds an OleDb connection from the application-wide "MySqlConn" string and hands it to
 * ClsDataManage. It opens the connection only after that handoff, runs a SELECT ordered by sysid,
 * and then closes it. The methods differ only in the view they read and in the container they
 * fill.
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


public partial class Default4 : System.Web.UI.Page
{
    /// <summary>
    /// Reassigned by each DataShow method, so concurrent calls on one page instance would share it.
    /// </summary>
    OleDbConnection myConnection;

    protected void Page_Load(object sender, EventArgs e)
    {

    }


    protected void DataShowA()
    {

        // Application["MySqlConn"] must be set, or ToString on null throws before any connection
        // exists.
        myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
        string sql = "SELECT *   FROM v_tmWin_small   ORDER BY sysid  ";

        DataSet ds = new DataSet("Customers");
        ClsDataManage datamg = new ClsDataManage();
        datamg.SetMyConnection = myConnection;
        myConnection.Open();

        // The connection is opened before this call and closed after it, so ClsDataManage is
        // expected to use it while open.
        datamg.GetDataSetList(ref ds, sql, 0, 1);
        myConnection.Close();
    }

    protected void DataShowB()
    {

        myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
        string sql = "SELECT *   FROM v_tmWin   ORDER BY sysid  ";

        DataTable dtbl = new DataTable("Customers");

        ClsDataManage datamg = new ClsDataManage();
        datamg.SetMyConnection = myConnection;
        myConnection.Open();

        datamg.GetDataTable(ref dtbl, sql);
        myConnection.Close();
    }


    protected void DataShowC()
    {

        myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
        string sql = "SELECT *   FROM V_TmWinManage   ORDER BY sysid  ";

        DataTable dtbl = new DataTable("Customers");

        ClsDataManage datamg = new ClsDataManage();
        datamg.SetMyConnection = myConnection;
        myConnection.Open();

        datamg.GetDataTable(ref dtbl, sql);
        myConnection.Close();
    }

    protected void DataShowD()
    {

        myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
        string sql = "SELECT *   FROM V_TmWinManage   ORDER BY sysid  ";

        DataSet ds = new DataSet("Customers");
        ClsDataManage datamg = new ClsDataManage();
        datamg.SetMyConnection = myConnection;
        myConnection.Open();

        datamg.GetDataSetList(ref ds, sql, 0, 1);
        myConnection.Close();
    }
}
