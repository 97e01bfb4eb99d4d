/*
 * Builds the shared page frame for the app on each request: it loads ads, embed codes, the logo,
 * the feedback option and the page title, then the user's menus, recent visits, quick links and
 * name. Most content comes from database lookups keyed by session values such as servercon,
 * company_id, userid and roleid. When the query string carries an mn menu id, load_menuname and
 * navigate walk the sy_mnu table to render a breadcrumb of links. The header buttons handle
 * logout, theme switching and going home, each ending in a redirect. Most helpers catch their own
 * exceptions and write them to LogWriter, so one failed section does not stop the page.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

using AjaxControlToolkit;

namespace app
{
    public partial class app_frame : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Rebuilt in Page_Load for the current user id; load_menuname and navigate query through
        /// its hddb, so it must be set before they run.
        /// </summary>
        public security hdds;

        public string message;

        protected void Page_PreInit(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // These five helpers run before hdds exists and do not use it, so their order against
            // the security setup does not matter.
            manageADs();
            manageEmbedCodes();
            setLogo();
            showFeedBackOption();
            setPageTitle();

            // Session userid must be present, since ToString on a missing session value throws
            // here, and this line sits outside any try block.
            hdds = new security(Session["userid"].ToString());

            if (!IsPostBack)
            {
                //if showing help page then dont show menus
                if (!Request.RawUrl.Contains("displayhelp.aspx"))
                {
                    // The main menu is filled only on the first request of a page, not on
                    // postbacks.
                    mn_main = hdds.load_menu(mn_main);
                }
                else
                {
                    // Help pages show no menu, so these three header buttons are hidden as well.
                    LinkButton1.Visible = false;
                    LinkButton2.Visible = false;
                    LinkButton3.Visible = false;
                }
                // Lets the menu control open fly-out submenus up to ten levels deep.
                mn_main.MaximumDynamicDisplayLevels = 10;

            }
            if (lbl_user_name != null)
            {
                // Session user_name must also be set; like userid, a missing value throws.
                lbl_user_name.Text = Session["user_name"].ToString();

                if (!IsPostBack)
                {

                    security hdds = new security();

                    mn_recentvisit = hdds.loadLastAccessedMenu(mn_recentvisit);

                    // Quick links are loaded only for a non-empty role id; if none are loaded, or
                    // they come back blank, the quick-link block ql is hidden.
                    if ((Session["roleid"] != null) && (Session["roleid"].ToString() != ""))
                    {
                        quicklink.Text = hdds.loadQuickLinks().ToString();
                    }
                    if (quicklink.Text.Trim() == "")
                    {
                        ql.Visible = false;
                    }

                }
            }

            if (Request.QueryString["mn"] != null)
            {
                string menustr = "";
                // The breadcrumb is built by recursion into a string passed by reference, then
                // shown in the ltaccordian literal.
                load_menuname(Request.QueryString["mn"].ToString(), ref menustr);
                ltaccordian.Text = menustr;
            }
        }

        private void showFeedBackOption()
        {
            // Both feedback elements start hidden on every request, so on postbacks, where the
            // method returns early, they stay hidden.
            feedbackdivtrigger.Visible = false;
            div_feedback.Visible = false;
            if (IsPostBack) return;
            try
            {
                HDDatabase hd = new HDDatabase();
                // Reads one settings row with a fixed row id; mem_value1 of "true" or "1" turns
                // the feedback option on.
                DataTable dt = hd.GetDataTable("select * from sy_acr_mem where af_row_id='3e7357b3af6b74e1'");
                hd = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["mem_value1"].ToString() == "true" || dt.Rows[0]["mem_value1"].ToString() == "1")
                    {
                        feedbackdivtrigger.Visible = true;
                        div_feedback.Visible = true;
                        // The div is rendered but starts with display none, so it stays out of
                        // view until something on the client shows it.
                        div_feedback.Style.Add("display", "none");
                    }
                    else
                    {
                        feedbackdivtrigger.Visible = false;
                        div_feedback.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in showFeedBackOption. " + ex.Message);
            }
        }

        private void setPageTitle()
        {
            try
            {
                // The title is cached in Session, so the file is read at most once per session
                // while the cache is set.
                if (Session["pageTitle"] != null)
                {
                    this.Page.Header.Title = Session["pageTitle"].ToString();
                }
                else if (System.IO.File.Exists(Path.Combine(HttpContext.Current.Server.MapPath("."), "maxbloxtitle.ini")))
                {
                    // Only the first line of maxbloxtitle.ini, found in the current request's
                    // folder, is used as the title.
                    StreamReader sr = new StreamReader(Path.Combine(HttpContext.Current.Server.MapPath("."), "maxbloxtitle.ini"));

                    Session["pageTitle"] = sr.ReadLine();

                    this.Page.Header.Title = Session["pageTitle"].ToString();
                    sr.Close();
                    sr = null;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in setPageTitle function. Error: " + ex.Message);
            }
        }

        private void manageADs()
        {
            try
            {
                HDDatabase hdd = new HDDatabase(Session["servercon"].ToString());
                // First finds the company row for the session company_id, then uses its af_row_id
                // as the key for the ad lookup; if no company row matches, Rows[0] throws and the
                // catch logs it.
                DataTable dtAd = hdd.GetDataTable("select * from ngcompany where company_id='" + Session["company_id"].ToString().Replace("'", "''") + "'");
                //show ADs
                dtAd = hdd.GetDataTable("select * from AD_Manager where company_id='" + dtAd.Rows[0]["af_row_id"].ToString().Replace("'", "''") + "' and show_ads=1 order by sequence");
                if (dtAd == null)
                {
                    hdd = null;
                    return;
                }
                if (dtAd.Rows.Count > 0)
                {
                    // Ad cells are filled by position: the first name gets sequence 1 and the
                    // second gets sequence 2, so ads with other sequence numbers are not placed.
                    string[] locations ={ "tdcAD1", "tdcAD2" };
                    setAD(dtAd, locations);
                }
                else
                {
                    hdd = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in manageADs function. Error: " + ex.Message);
            }
        }

        private void manageEmbedCodes()
        {
            try
            {
                HDDatabase hdd = new HDDatabase(Session["servercon"].ToString());
                // Every row of sy_embed_codes is used, with no filter by company.
                DataTable dtEmbedCode = hdd.GetDataTable("select * from sy_embed_codes");
                if (dtEmbedCode == null)
                {
                    hdd = null;
                    return;
                }
                if (dtEmbedCode.Rows.Count > 0)
                {
                    setEmbedCode(dtEmbedCode);
                }
                else
                {
                    hdd = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in manageEmbedCodes function. Error: " + ex.Message);
            }
        }

        private void setAD(DataTable dtAd, string[] locations)
        {
            if (dtAd == null) return;
            if (dtAd.Rows.Count < 1) return;
            DynamicDisplayI ddds = new DynamicDisplayI();
            try
            {
                for (int i = 0; i < locations.Length; i++)
                {
                    // For index i the rows with sequence i+1 are taken, and only the first match's
                    // ad_code is inserted. For example, with i = 1 the filter is "sequence=2" and
                    // the ad goes into tdcAD2.
                    DataRow[] dr = dtAd.Select("sequence=" + Convert.ToString(i + 1));
                    if (dr.Length > 0)
                    {
                        // The cell is found by id anywhere under this master's controls; the ad
                        // markup is added as a literal and is not encoded.
                        HtmlTableCell tdc = (HtmlTableCell)ddds.FindControl(this.Controls, locations[i]);
                        tdc.Controls.Add(new LiteralControl(dr[0]["ad_code"].ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in setAD function. Error: " + ex.Message);
            }
            finally
            {
                ddds = null;
            }
        }

        private void setEmbedCode(DataTable dtEmbedCode)
        {
            if (dtEmbedCode == null) return;
            // If the table has no code column, the literal is left as it is.
            if (!dtEmbedCode.Columns.Contains("code")) return;
            if (dtEmbedCode.Rows.Count < 1) return;
            string code = "";
            try
            {
                foreach (DataRow dtr in dtEmbedCode.Rows)
                {
                    // The code values of all rows are joined with no separator, in the order the
                    // table returns them.
                    code = code + dtr["code"].ToString();
                }
                embed_code_literal.Text = code;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in setEmbedCode function. Error: " + ex.Message);
            }
        }

        private void manageCollapsiblePanel()
        {
            if (Session["collapsed"] != null)
            {
                CollapsiblePanelExtender1.Collapsed = Convert.ToBoolean(Session["collapsed"].ToString());
            }
        }


        protected void LinkButton1_Click(object sender, EventArgs e)
        {
            Response.Redirect("PagesetWizard.aspx");
        }

        protected void menulink_Click(object sender, EventArgs e)
        {
            Response.Redirect("MenuPage.aspx");
        }

        protected void lb_logout_Click(object sender, EventArgs e)
        {
            // Users for whom allRightsForNGMODEL is true are sent to index.aspx after logout, and
            // all others to default.aspx, through Logout.aspx's LG parameter.
            string lgStr = "";
            hdds = new security();
            if (hdds.allRightsForNGMODEL())
            {
                lgStr = "Logout.aspx?LG=index.aspx";
            }
            else
            {
                lgStr = "Logout.aspx?LG=default.aspx";
            }

            //update session log
            LogWriter.WriteLog("Session End : " + DateTime.Now.ToString());
            AuditLog audit = new AuditLog();
            // Records the logout in the audit data before the session is cleared.
            audit.updateUserInCompany();
            audit = null;
            // The session cookie is expired and the session abandoned here only when the request
            // is not authenticated.
            if (!Page.User.Identity.IsAuthenticated)
            {
                if (Page.Request.Cookies["ASP.NET_SessionId"] != null)
                {
                    Response.Cookies["ASP.NET_SessionId"].Expires = DateTime.Now.AddYears(-30);
                }
                Session.Abandon();
            }

            if (lgStr != "")
            {
                Response.Redirect(lgStr);
            }
            else
            {
                Response.Redirect("Logout.aspx");
            }
        }

        protected void mnu_theme_MenuItemClick(object sender, MenuEventArgs e)
        {
            if (e.Item.Text != "")
            {
                // The item value plus "Theme" is stored in the session, so a value of "Blue"
                // stores "BlueTheme".
                Session["Theme"] = e.Item.Value + "Theme";
                // Redirecting to the same URL starts a fresh request, so the new theme takes
                // effect on the next load.
                this.Response.Redirect(HttpContext.Current.Request.Url.ToString());
            }
        }

        protected void lb_help_Click(object sender, EventArgs e)
        {
        }

        protected void lb_home_Click(object sender, EventArgs e)
        {
            Navigator navigator = new Navigator();
            // The target page comes from Navigator for the current user.
            string strhomePage = navigator.getUserHomePage();
            navigator = null;
            Response.Redirect(strhomePage);
        }

        /// <summary>
        /// Builds a breadcrumb with the root first by recursing to the parent before appending the
        /// current menu. For a menu C whose parent is B, whose parent is A, the result is A, then
        /// &gt;&gt; B, then &gt;&gt; C. Each name links to its navigate target, or is plain text
        /// when that target is empty.
        /// </summary>
        public void load_menuname(string strmenu, ref string strfinal)
        {
            try
            {
                string query = "select menu_name,parent_menu_id from sy_mnu where menu_id='" + strmenu.Replace("'", "''") + "'";
                // Uses the hdds field, so Page_Load must have created it before this runs.
                DataRow dr = hdds.hddb.GetTableRow(query);
                if (dr != null)
                {
                    string strmenuname = dr["menu_name"].ToString();
                    string strparent = dr["parent_menu_id"].ToString();
                    // An empty parent_menu_id marks the root, which gets no leading >> separator.
                    if (strparent != "")
                    {
                        load_menuname(strparent, ref strfinal);

                        string strnavigate = navigate(strmenu);
                        if (strnavigate != "")
                        {
                            strfinal = strfinal + "&nbsp;<b>>></b>&nbsp;" + "<a href='" + strnavigate + "' >" + strmenuname + "</a>";
                        }
                        else
                        {
                            // strnavigate is empty in this branch, so only the separator and the
                            // plain name are added.
                            strfinal = strfinal + "&nbsp;<b>>></b>&nbsp;" + strnavigate + strmenuname;
                        }
                    }
                    else
                    {
                        string strnavigate = navigate(strmenu);
                        if (strnavigate != "")
                        {
                            strfinal = strfinal + "<a href='" + strnavigate + "' >" + strmenuname + "</a>";
                        }
                        else
                        {
                            strfinal = strfinal + strnavigate + strmenuname;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in load_menuname function. Error: " + ex.Message);
            }
        }

        public string navigate(string strmenu)
        {
            // An empty result means the menu has no link target, and load_menuname then shows the
            // name as plain text.
            string strnavigate = "";
            try
            {
                string query = "select pageset_url_type,pageset_id,menu_click,pageset_url from sy_mnu where menu_id='" + strmenu.Replace("'", "''") + "'";
                DataRow dr = hdds.hddb.GetTableRow(query);
                if (dr != null)
                {
                    string strtype = dr["pageset_url_type"].ToString();
                    string strmenutype = dr["menu_click"].ToString();
                    string strpageset = dr["pageset_id"].ToString();
                    string querystring = "";
                    string url = "";

                    // Without a pageset_id no URL is built and the empty string is returned.
                    if (strpageset != "")
                    {
                        querystring = "?mn=" + strmenu.ToString() + "&pgs_id=" + strpageset;
                        // When menu_click and pageset_url_type are both "2", the stored URL gets
                        // the menu and pageset ids as a query string, for example pageset_url plus
                        // "?mn=m1&pgs_id=p9".
                        if (strmenutype == "2" && strtype == "2")
                        {
                            url = dr["pageset_url"].ToString();
                            strnavigate = url + querystring;
                        }
                        else if (strtype == "3")
                        {
                            url = dr["pageset_url"].ToString();
                            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                            {
                                url = "http://" + url;
                            }
                            strnavigate = url;
                        }
                        else
                        {
                            // Every other combination opens the grid page, for example
                            // "DisplayGrid.aspx?mn=m1&pgs_id=p9".
                            url = "DisplayGrid.aspx";
                            strnavigate = url + querystring;
                        }
                    }
                }
                return strnavigate;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error in navigate function. Error: " + ex.Message);
                return strnavigate;
            }
        }

        private void setLogo()
        {
            security ho = null;
            try
            {
                // The logo literal is filled only on the first request, not on postbacks.
                if (IsPostBack) return;
                ho = new security();
                ho.setLogo(ref ltrl_logo);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error : SetLogo : " + ex.Message);
            }
            finally
            {
                ho = null;
            }
        }
    }

}
