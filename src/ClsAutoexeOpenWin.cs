/*
 * Stores one text, a fetched page or a fetch error message, as a new AutoexeOpenWin row tagged
 * with GameType and the local time; SqlConn and GameType must be set before the call.
 */
using System;
using System.Data.OleDb;

public class ClsAutoexeOpenWin
{
    public string SqlConn;
    public string GameType;

    //保存取得的开奖网页内容（或错误信息）
    public void WebRequestErrorBack(string vText)
    {
        OleDbConnection myConnection = new OleDbConnection(SqlConn);
        // The ? placeholders bind by position, so the values must be added in column order.
        OleDbCommand myCommand = new OleDbCommand("INSERT INTO AutoexeOpenWin (GameType, WinText, SaveTime) VALUES (?, ?, ?)", myConnection);
        myCommand.Parameters.AddWithValue("?", GameType);
        myCommand.Parameters.AddWithValue("?", vText);
        myCommand.Parameters.AddWithValue("?", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        myConnection.Open();
        myCommand.ExecuteNonQuery();
        myConnection.Close();
    }
}
