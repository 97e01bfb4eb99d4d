/*
 * Reads a bind definition from sy_bnd and builds a select of its value column, then its text
 * column, over the table it names. getBindData runs that select, and GetBindSql returns it without
 * running it.
 */
using System.Data;

public class BindControl
{
    private HDDatabase hddb = new HDDatabase();

    private DataRow getBindRow(string bindid)
    {
        return hddb.GetTableRow("select * from sy_bnd where bind_id='" + bindid.Replace("'", "''") + "'");
    }

    /// <summary>
    /// An unknown bindid gives an empty DataSet and empty out fields. limitQry goes right after
    /// select, so top 5 becomes a trailing limit 5 in HDDatabase. With filter on, only texts
    /// starting with curvalue are kept, and rows sort by text.
    /// </summary>
    public DataSet getBindData(string bindid, bool filter, string curvalue, out string txt_fld, out string val_fld, string limitQry)
    {
        txt_fld = "";
        val_fld = "";
        DataRow _oBndRow = getBindRow(bindid);
        if (_oBndRow == null)
        {
            return new DataSet();
        }
        txt_fld = _oBndRow["bind_text"].ToString();
        val_fld = _oBndRow["bind_value"].ToString();
        string sql = "select " + limitQry + " " + val_fld + ", " + txt_fld + " from " + _oBndRow["bind_table"].ToString();
        if (filter)
        {
            sql = sql + " where " + txt_fld + " like '" + curvalue.Replace("'", "''") + "%'";
        }
        return hddb.GetDataset(sql + " order by " + txt_fld);
    }

    public string GetBindSql(string bindid)
    {
        DataRow _oBndRow = getBindRow(bindid);
        return _oBndRow == null ? "" : "select " + _oBndRow["bind_value"].ToString() + ", " + _oBndRow["bind_text"].ToString() + " from " + _oBndRow["bind_table"].ToString();
    }
}
