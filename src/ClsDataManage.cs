/*
 * Runs SELECT text on the connection given through the write-only SetMyConnection, which must be
 * set before either method is called, and fills the caller's DataSet or DataTable.
 */
using System;
using System.Data;
using System.Data.OleDb;

public class ClsDataManage
{
    private OleDbConnection myConnection;

    public OleDbConnection SetMyConnection
    {
        set { myConnection = value; }
    }

    //分页取数：从 vStartRecord 起最多 vMaxRecords 行
    public void GetDataSetList(ref DataSet vDataSet, string vSql, int vStartRecord, int vMaxRecords)
    {
        OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(vSql, myConnection);
        // The start is zero-based, and rows before it are still read, then skipped: start 20 with
        // max 10 gives the 21st to 30th rows, in the table named "Table".
        myDataAdapter.Fill(vDataSet, vStartRecord, vMaxRecords, "Table");
    }

    public void GetDataTable(ref DataTable vDataTable, string vSql)
    {
        OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(vSql, myConnection);
        myDataAdapter.Fill(vDataTable);
    }
}
