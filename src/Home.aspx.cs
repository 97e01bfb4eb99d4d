/*
 * Applies the theme saved in session during PreInit, the only stage where Theme may be set.
 */
using System;

public partial class Home : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (Session["Theme"] != null)
        {
            Theme = Session["Theme"].ToString();
        }
    }
}
