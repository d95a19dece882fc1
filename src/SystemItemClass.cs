/*
 * Lowers the odds of each bet type in one class and company as stakes on it grow. For each TmType
 * row, the query returns the stored total TmTypeJe alongside a live sum of tmWin stakes for the
 * company's open draw, joined through TmNoWin. Each changed row then has its four odds columns
 * reduced and TmTypeJe reset to the live sum, so a later call counts only newly crossed steps.
 * ExecuteNonQuery needs vConnection already open.
 */
using System;
using System.Data;
using System.Data.OleDb;

public class SystemItemClass
{
    //自动降赔率：每个玩法本期投注总额每超过一个 TmTypeAutoJe，各级赔率降 TmTypeAutoPl（TmTypeAutoJe 为 0 不降）
    public void Systme_AutoPl(string vTmClassId, string vCoNo, OleDbConnection vConnection)
    {
        OleDbDataAdapter myDataAdapter = new OleDbDataAdapter(
            "SELECT TmTypeId, TmTypeJe, TmTypeAutoJe, TmTypeAutoPl, " +
            " (SELECT Sum(tmje) FROM tmWin INNER JOIN TmNoWin ON TmNoWin.CoNo = tmWin.CoNo AND TmNoWin.tmwinno = tmWin.tmDateNo " +
            "  WHERE tmWin.CoNo = TmType.CoNo AND tmWin.TmTypeId = TmType.TmTypeId) AS TmTypeJeNow " +
            " FROM TmType WHERE TmClassId = ? AND CoNo = ?", vConnection);
        myDataAdapter.SelectCommand.Parameters.AddWithValue("?", vTmClassId);
        myDataAdapter.SelectCommand.Parameters.AddWithValue("?", vCoNo);
        DataTable myTable = new DataTable();
        myDataAdapter.Fill(myTable);

        foreach (DataRow myRow in myTable.Rows)
        {
            // A type with no bets sums to NULL, which is read as 0.
            double jeNow = myRow["TmTypeJeNow"] == DBNull.Value ? 0 : Convert.ToDouble(myRow["TmTypeJeNow"]);
            double jeLast = Convert.ToDouble(myRow["TmTypeJe"]);
            double autoJe = Convert.ToDouble(myRow["TmTypeAutoJe"]);
            // An unchanged total means no step can have been crossed, so the row is left alone.
            if (jeNow == jeLast)
            {
                continue;
            }
            double plDown = 0;
            if (autoJe > 0)
            {
                // With TmTypeAutoJe 300 and TmTypeAutoPl 1, a total going from 0 to 400 gives (1 -
                // 0) × 1, so the odds fall by 1; going on to 410 gives (1 - 1) × 1 = 0. Max keeps
                // a shrinking total from raising the odds.
                plDown = Math.Max(0, Math.Floor(jeNow / autoJe) - Math.Floor(jeLast / autoJe)) * Convert.ToDouble(myRow["TmTypeAutoPl"]);
            }
            // This also runs when plDown is 0, because the new total must still be stored in
            // TmTypeJe.
            OleDbCommand myCommand = new OleDbCommand("UPDATE TmType SET TmTypePl = TmTypePl - ?, TmTypePl_B = TmTypePl_B - ?, " +
                "TmTypePl_C = TmTypePl_C - ?, TmTypePl_D = TmTypePl_D - ?, TmTypeJe = ? WHERE TmTypeId = ? AND CoNo = ?", vConnection);
            myCommand.Parameters.AddWithValue("?", plDown);
            myCommand.Parameters.AddWithValue("?", plDown);
            myCommand.Parameters.AddWithValue("?", plDown);
            myCommand.Parameters.AddWithValue("?", plDown);
            myCommand.Parameters.AddWithValue("?", jeNow);
            myCommand.Parameters.AddWithValue("?", myRow["TmTypeId"]);
            myCommand.Parameters.AddWithValue("?", vCoNo);
            myCommand.ExecuteNonQuery();
        }
    }
}
