/*
 * Returns the session user's home_page from sy_usr, or Home.aspx when no row is found or the
 * column is empty.
 */
using System.Web;

public class Navigator
{
    public string getUserHomePage()
    {
        string _rtn = new HDDatabase().GetColumnValue("select home_page from sy_usr where af_row_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "'");
        return _rtn == "" ? "Home.aspx" : _rtn;
    }
}
