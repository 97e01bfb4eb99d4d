/*
 * Runs SQL against a SQLite database, by default through the servercon connection string. It
 * narrows the result step by step from DataSet to table, first row and first cell. Each step
 * returns empty, null or an empty string when the step above found nothing.
 */
using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

public class HDDatabase
{
    private string connectionString;

    public HDDatabase() : this(ConfigurationManager.ConnectionStrings["servercon"].ConnectionString)
    {
    }

    public HDDatabase(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public DataSet GetDataset(string sql)
    {
        DataSet _rtn_ds = new DataSet();
        try
        {
            // Rewrites a leading select top N into SQLite's limit N, e.g. select top 5 a from t
            // becomes select a from t limit 5.
            sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*?)\s*;?\s*$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            using (SqliteConnection _oConn = new SqliteConnection(connectionString))
            using (SqliteDataAdapter _oAdapter = new SqliteDataAdapter(sql, _oConn))
            {
                _oAdapter.Fill(_rtn_ds);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged together with the SQL and swallowed, so callers get an empty
            // DataSet.
            LogWriter.WriteLog("Error in GetDataset: " + ex.Message + " SQL: " + sql);
        }
        return _rtn_ds;
    }

    public DataTable GetDataTable(string sql)
    {
        DataSet _rtn_ds = GetDataset(sql);
        return _rtn_ds.Tables.Count > 0 ? _rtn_ds.Tables[0] : null;
    }

    public DataRow GetTableRow(string sql)
    {
        DataTable _rtn_dt = GetDataTable(sql);
        return _rtn_dt != null && _rtn_dt.Rows.Count > 0 ? _rtn_dt.Rows[0] : null;
    }

    public string GetColumnValue(string sql)
    {
        DataRow _rtn_dr = GetTableRow(sql);
        return _rtn_dr != null ? _rtn_dr[0].ToString() : "";
    }
}
