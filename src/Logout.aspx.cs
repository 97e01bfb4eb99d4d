/*
 * Ends the session, then redirects to LG only if it is a relative URL not starting with a slash or
 * backslash; otherwise it goes to default.aspx.
 */
using System;

public partial class Logout : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Session.Abandon();
        string lg = Request.QueryString["LG"];
        Response.Redirect(lg != null && Uri.IsWellFormedUriString(lg, UriKind.Relative) && !lg.StartsWith("/") && !lg.StartsWith("\\") ? lg : "default.aspx");
    }
}
