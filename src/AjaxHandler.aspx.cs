/*
 * Serves AJAX requests by switching on the action query parameter and writing the reply straight
 * into the response. "bnd" and "rpt_src_fil" return JSON arrays of label/value or key/val pairs
 * built by hand from a DataTable. "CV" passes category requests on to CategoryView.
 * "ctrlevnt_fetch" takes a DataFetchInfo JSON object, fills each target's value from database
 * lookups and sends the object back. Query-string values go into SQL text through quoteSqlValue,
 * and most errors are logged and turned into an empty or unchanged reply.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Web.Script.Serialization;

public partial class mb_AjaxHandler : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A request with no action parameter, or with an action not listed below, gets no output
        // from this handler.
        if (Request.QueryString["action"] != null)
        {
            string action = Request.QueryString["action"];
            switch (action)
            {
                case "bnd":
                    {
                        string bindid = Request.QueryString["bndid"] != null ? Request.QueryString["bndid"].ToString() : "";
                        string val = Request.QueryString["val"] != null ? Request.QueryString["val"].ToString() : "";
                        int limitCount;
                        // A numeric limit such as limit=10 becomes "top 10" for the bind query. A
                        // missing or non-numeric limit gives an empty string, so the query is not
                        // limited.
                        string limit = Request.QueryString["limit"] != null && int.TryParse(Request.QueryString["limit"].ToString(), out limitCount) ? "top " + limitCount.ToString() : "";
                        Response.Write(getBindData(bindid, val, limit));
                        break;
                    }
                case "ctrlevnt_fetch":
                    {
                        Response.Write(handleControlEvents_RelatedDataManage(Request.QueryString["data"].ToString()));
                        break;
                    }
                case "CV":
                    {
                        string returnStr = "";
                        string mode = (Request.QueryString["mode"] != null) ? Request.QueryString["mode"] : "";


                        if (mode.Trim() != "")
                        {
                            returnStr = getCategoryResponse(mode, Request);
                        }
                        // Clear drops any output buffered so far, and End stops the request, so
                        // the reply holds only the category JSON. When mode is blank, that reply
                        // is an empty string.
                        Response.Clear();
                        Response.Write(returnStr);
                        Response.End();
                        break;
                    }
                case "rpt_src_fil":
                    {
                        Response.Write(getReportNeeds(Request));
                        break;
                    }

            }
        }
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, for
    /// example O'Neil becomes O''Neil. A null value is returned as null.
    /// </summary>
    private static string quoteSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Builds a JSON array from the first table that BindControl returns, using the text column it
    /// reports through txt_fld. If there are no rows or an exception occurs, it returns an empty
    /// string rather than "[]".
    /// </summary>
    private string getBindData(string bindid, string curvalue, string limitQry)
    {
        DataTable dt = new DataTable();
        DataSet ds = new DataSet();
        BindControl _oBndrCtrl = new BindControl();
        StringBuilder _sb = new StringBuilder();
        string rtnVal = "";
        try
        {
            string txt_fld = "";
            string val_fld = "";
            ds = _oBndrCtrl.getBindData(bindid, true, curvalue, out txt_fld, out val_fld, limitQry);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    // Each entry is HTML-encoded and ends with a comma, and the trailing comma is
                    // trimmed off below.
                    _sb.Append("{ \"label\":\"" + HttpUtility.HtmlEncode(dr[txt_fld].ToString()) + "\", \"value\" : \"" + HttpUtility.HtmlEncode(dr[txt_fld].ToString()) + "\"},");
                }

            }
            if (_sb.Length > 0)
            {
                rtnVal = _sb.ToString().TrimEnd(',');
                rtnVal = "[ " + rtnVal + " ]";
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            _oBndrCtrl = null;
        }
        return rtnVal;
    }
    /// <summary>
    /// Fills targets only when the source has a visible or hidden value, then serializes the same
    /// object back. If anything fails, including missing fields in the JSON, the caller gets the
    /// original request text unchanged.
    /// </summary>
    private string handleControlEvents_RelatedDataManage(string args)
    {
        string rtnStr = "";
        JavaScriptSerializer objJss = new JavaScriptSerializer();
        DataFetchInfo rqstStrt = null;
        try
        {
            rqstStrt = objJss.Deserialize<DataFetchInfo>(args);
            if (rqstStrt.source.hvalue.Length > 0 || rqstStrt.source.value.Length > 0)
            {
                foreach (target trgt in rqstStrt.targets)
                {
                    trgt.value = handleControlEvents_RelatedDatafetch(rqstStrt.source.PageId, rqstStrt.source.ControlId, rqstStrt.source.value, rqstStrt.source.hvalue, trgt);
                }

            }
            rtnStr = objJss.Serialize(rqstStrt);
        }
        catch (Exception ex)
        {
            rtnStr = args;
            LogWriter.WriteLog("Error in handleControlEvents_RelatedDataManage: " + ex.Message);
        }
        finally { objJss = null; rqstStrt = null; }
        return rtnStr;
    }
    /// <summary>
    /// Runs two lookup rounds. The first finds the source control's row in sy_pg_ctr and its bind
    /// definition in sy_bnd. The second queries the bind table twice: once by its text column
    /// against the visible value, and once by its value column against the hidden value. It returns
    /// the target field's value from the chosen row, or an empty string.
    /// </summary>
    private string handleControlEvents_RelatedDatafetch(string sourcePage, string sourceControl, string sourceControlValue, string sourceControlHiddenValue, target trgt)
    {
        HDDatabase _oHDdb = null;
        DataSet _rtn_ds = null;
        DataSet _rtn_ds_init = null;
        DataRow rtn_dr = null;
        string rtnStrVal = "";
        try
        {
            _oHDdb = new HDDatabase();
            _rtn_ds = _oHDdb.GetDataset("select * from sy_pg_ctr where page_id in (select af_row_id from sy_pg where page_id='" + quoteSqlValue(sourcePage) + "') and control_id ='" + quoteSqlValue(sourceControl) + "';" +
                                        "select * from sy_bnd where bind_id in (select control_bind_id  from sy_pg_ctr where page_id in (select af_row_id from sy_pg where page_id='" + quoteSqlValue(sourcePage) + "') and control_id ='" + quoteSqlValue(sourceControl) + "');");
            // Table 1 is the sy_bnd result. Its bind_table, bind_text and bind_value columns
            // supply the table and column names used in both queries.
            string sql = "select * from " + _rtn_ds.Tables[1].Rows[0]["bind_table"].ToString() + " where " + _rtn_ds.Tables[1].Rows[0]["bind_text"].ToString() + "='" + quoteSqlValue(sourceControlValue) + "';";
            sql = sql + "select * from " + _rtn_ds.Tables[1].Rows[0]["bind_table"].ToString() + " where " + _rtn_ds.Tables[1].Rows[0]["bind_value"].ToString() + "='" + quoteSqlValue(sourceControlHiddenValue) + "';";
            _rtn_ds_init = _oHDdb.GetDataset(sql);
            // A text match is used only when exactly one row matches. If, say, two rows share the
            // same label, the first row matched by the hidden value is used instead.
            if (_rtn_ds_init.Tables[0].Rows.Count == 1)
            {
                rtn_dr = _rtn_ds_init.Tables[0].Rows[0];
            }
            else if (_rtn_ds_init.Tables[1].Rows.Count > 0)
            {
                rtn_dr = _rtn_ds_init.Tables[1].Rows[0];
            }
            // If the chosen row has no column named by the target, the value stays empty.
            if (rtn_dr.Table.Columns.Contains(trgt.FieldName))
            {
                rtnStrVal = rtn_dr[trgt.FieldName].ToString();
            }

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in handleControlEvents_RelatedDatafetch: " + ex.Message);
        }
        finally
        {
            _oHDdb = null;
            _rtn_ds = null;
            _rtn_ds_init = null;
            rtn_dr = null;
        }
        return rtnStrVal;
    }
    /// <summary>
    /// Mode "CVI" asks for category items and also passes the storage value. Mode "CVH" asks for
    /// the header. Any other mode returns a fixed "No Records" object.
    /// </summary>
    private string getCategoryResponse(string mode, HttpRequest RequestObj)
    {
        string pgDtl = (RequestObj.QueryString["pagedetails"] != null) ? RequestObj.QueryString["pagedetails"].ToString() : "";
        string catField = (RequestObj.QueryString["CategoryField"] != null) ? RequestObj.QueryString["CategoryField"].ToString() : "";
        string catStrVal = (RequestObj.QueryString["CategoryStorageValue"] != null) ? RequestObj.QueryString["CategoryStorageValue"].ToString() : "";
        string pgSt = (RequestObj.QueryString["PageSetId"] != null) ? RequestObj.QueryString["PageSetId"].ToString() : "";
        string retrival = "";


        CategoryView _objCtView = new CategoryView();
        if (mode == "CVI")
        {
            retrival = _objCtView.getCategoryItemsJSONStr(pgSt, pgDtl, catField, catStrVal);
        }
        else if (mode == "CVH")
        {
            retrival = _objCtView.getCategoryHeaderJSONStr(pgSt, pgDtl, catField);
        }
        else
        {
            return "{\"Data\":\"No Records\"}";
        }

        return retrival;
    }
    /// <summary>
    /// The data parameter is the af_row_id of a sy_pg_ctr row. The first two columns of the
    /// resulting query become the key and val of each JSON entry. An empty result, a blank id or an
    /// error gives an empty string.
    /// </summary>
    private string getReportNeeds(HttpRequest Request)
    {
        HDDatabase _ohdDb = new HDDatabase();
        DataTable _rtnDt = new DataTable();
        BindControl _oBndrCtrl = new BindControl();
        StringBuilder _sb = new StringBuilder();
        string rtnVal = "";
        string sql = "";
        try
        {
            string ctlid = (Request.QueryString["data"] != null) ? Request.QueryString["data"].ToString() : "";
            if (ctlid != "")
            {
                string tbl_nme = _ohdDb.GetColumnValue("select page_table_name from sy_pg where af_row_id=(select page_id from sy_pg_ctr where af_row_id='" + quoteSqlValue(ctlid) + "')");
                sql = "select * from sy_pg_ctr where af_row_id='" + quoteSqlValue(ctlid) + "';";
                _rtnDt = _ohdDb.GetDataTable(sql);
                // A control with a bind id takes its SQL from BindControl. Otherwise the
                // control_id column is selected twice from its page's table, so key and val hold
                // the same value.
                if (_rtnDt.Rows[0]["control_bind_id"].ToString() != "")
                {
                    sql = _oBndrCtrl.GetBindSql(_rtnDt.Rows[0]["control_bind_id"].ToString());
                }
                else
                {
                    sql = "select [" + _rtnDt.Rows[0]["control_id"].ToString() + "], [" + _rtnDt.Rows[0]["control_id"].ToString() + "] from " + tbl_nme;
                }
                _rtnDt = _ohdDb.GetDataTable(sql);
                foreach (DataRow dr in _rtnDt.Rows)
                {
                    _sb.Append("{ \"key\":\"" + HttpUtility.HtmlEncode(dr[0].ToString()) + "\", \"val\" : \"" + HttpUtility.HtmlEncode(dr[1].ToString()) + "\"},");
                }

                if (_sb.Length > 0)
                {
                    rtnVal = _sb.ToString().TrimEnd(',');
                    rtnVal = "[ " + rtnVal + " ]";
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in AjaxHandler: getReportNeeds: " + ex.Message);
        }
        finally { _ohdDb = null; _rtnDt = null; }

        return rtnVal;
    }
}
