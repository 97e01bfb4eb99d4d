/*
 * Finds a page's table in sy_pg by pageset and page id. It then either counts rows per value of a
 * category column or lists the rows holding one value, and serializes the result as a Data
 * property. An unknown page skips the query and yields the No Records object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;

public class CategoryView
{
    private HDDatabase hddb = new HDDatabase();

    private string getPageTable(string PageSetId, string pagedetails)
    {
        return hddb.GetColumnValue("select page_table_name from sy_pg where pageset_id='" + PageSetId.Replace("'", "''") + "' and page_id='" + pagedetails.Replace("'", "''") + "'");
    }

    public string getCategoryHeaderJSONStr(string PageSetId, string pagedetails, string CategoryField)
    {
        string tbl_nme = getPageTable(PageSetId, pagedetails);
        // The field is bracketed and the count is aliased count, so each row serializes as one
        // category value with a numeric count beside it, e.g. category Retail, count 3.
        return getJSONStr(tbl_nme == "" ? null : hddb.GetDataTable("select [" + CategoryField + "], count(*) as [count] from " + tbl_nme + " group by [" + CategoryField + "]"));
    }

    public string getCategoryItemsJSONStr(string PageSetId, string pagedetails, string CategoryField, string CategoryStorageValue)
    {
        string tbl_nme = getPageTable(PageSetId, pagedetails);
        return getJSONStr(tbl_nme == "" ? null : hddb.GetDataTable("select * from " + tbl_nme + " where [" + CategoryField + "]='" + CategoryStorageValue.Replace("'", "''") + "'"));
    }

    private string getJSONStr(DataTable dt)
    {
        // A null table (unknown page or failed query) and an empty one both give the same No
        // Records object.
        if (dt == null || dt.Rows.Count == 0)
        {
            return "{\"Data\":\"No Records\"}";
        }
        List<Dictionary<string, object>> _rtn = new List<Dictionary<string, object>>();
        foreach (DataRow dr in dt.Rows)
        {
            Dictionary<string, object> _oRow = new Dictionary<string, object>();
            foreach (DataColumn dc in dt.Columns)
            {
                // DBNull becomes null so the serializer writes JSON null instead of an object.
                _oRow[dc.ColumnName] = dr[dc] == DBNull.Value ? null : dr[dc];
            }
            _rtn.Add(_oRow);
        }
        Dictionary<string, object> _oData = new Dictionary<string, object>();
        _oData["Data"] = _rtn;
        return new JavaScriptSerializer().Serialize(_oData);
    }
}
