/*
 * Builds navigation for one user: role menus from sy_mnu joined to sy_role_mnu, a recent-visits
 * menu from sy_mnu_log, quick links as HTML anchors, and the company logo. The user id is
 * quote-escaped once in the constructor and spliced into every query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

public class security
{
    public HDDatabase hddb = new HDDatabase();
    private string userid;

    public security() : this(HttpContext.Current.Session["userid"].ToString())
    {
    }

    public security(string userid)
    {
        // Quotes are doubled here, so the stored id is already escaped. The default constructor
        // takes it from session userid.
        this.userid = userid.Replace("'", "''");
    }

    private string roleMenus(string condition)
    {
        // condition is appended inside the where clause, so it must start with and, as
        // loadQuickLinks passes it.
        return "select m.* from sy_mnu m join sy_role_mnu r on r.menu_id=m.menu_id where r.role_id=(select role_id from sy_usr where af_row_id='" + userid + "')" + condition + " order by m.menu_id";
    }

    private string menuUrl(DataRow dr)
    {
        // A row with no pageset gets no link, and its MenuItem gets an empty URL.
        if (dr["pageset_id"].ToString() == "")
        {
            return "";
        }
        string querystring = "?mn=" + dr["menu_id"].ToString() + "&pgs_id=" + dr["pageset_id"].ToString();
        // Only rows with menu_click 2 and pageset_url_type 2 use their own pageset_url; all other
        // rows go to DisplayGrid.aspx. Both carry mn and pgs_id.
        if (dr["menu_click"].ToString() == "2" && dr["pageset_url_type"].ToString() == "2")
        {
            return dr["pageset_url"].ToString() + querystring;
        }
        return "DisplayGrid.aspx" + querystring;
    }

    private MenuItem menuItem(DataRow dr)
    {
        return new MenuItem(dr["menu_name"].ToString(), dr["menu_id"].ToString(), "", menuUrl(dr));
    }

    public Menu load_menu(Menu mn)
    {
        try
        {
            DataTable dt = hddb.GetDataTable(roleMenus(""));
            Dictionary<string, MenuItem> _oItems = new Dictionary<string, MenuItem>();
            // The first pass builds every item, so a child can attach to a parent that comes later
            // in menu_id order.
            foreach (DataRow dr in dt.Rows)
            {
                _oItems[dr["menu_id"].ToString()] = menuItem(dr);
            }
            foreach (DataRow dr in dt.Rows)
            {
                MenuItem _oParent;
                // A parent id that is empty, or absent from this role's rows, makes the item
                // top-level.
                if (_oItems.TryGetValue(dr["parent_menu_id"].ToString(), out _oParent))
                {
                    _oParent.ChildItems.Add(_oItems[dr["menu_id"].ToString()]);
                }
                else
                {
                    mn.Items.Add(_oItems[dr["menu_id"].ToString()]);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in load_menu: " + ex.Message);
        }
        return mn;
    }

    public Menu loadLastAccessedMenu(Menu mn)
    {
        try
        {
            // Picks the five most recent distinct menus, each ranked by its latest access;
            // HDDatabase turns top 5 into limit 5.
            DataTable dt = hddb.GetDataTable("select top 5 m.* from sy_mnu m join (select menu_id, max(accessed_on) as accessed_on from sy_mnu_log where user_id='" + userid + "' group by menu_id) l on l.menu_id=m.menu_id order by l.accessed_on desc");
            foreach (DataRow dr in dt.Rows)
            {
                mn.Items.Add(menuItem(dr));
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in loadLastAccessedMenu: " + ex.Message);
        }
        return mn;
    }

    public string loadQuickLinks()
    {
        string _rtn = "";
        try
        {
            foreach (DataRow dr in hddb.GetDataTable(roleMenus(" and r.quick_link=1")).Rows)
            {
                _rtn = _rtn + "<a href='" + menuUrl(dr) + "'>" + HttpUtility.HtmlEncode(dr["menu_name"].ToString()) + "</a> ";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error in loadQuickLinks: " + ex.Message);
        }
        return _rtn;
    }

    public bool allRightsForNGMODEL()
    {
        // True only when the user's company_id is exactly NGMODEL.
        return hddb.GetColumnValue("select company_id from sy_usr where af_row_id='" + userid + "'") == "NGMODEL";
    }

    public void setLogo(ref Literal ltrl)
    {
        string logo_url = hddb.GetColumnValue("select logo_url from ngcompany where company_id=(select company_id from sy_usr where af_row_id='" + userid + "')");
        if (logo_url != "")
        {
            ltrl.Text = "<img src='" + logo_url + "' alt='logo' />";
        }
    }
}
