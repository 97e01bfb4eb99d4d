/*
 * Drives the signed-in frame end to end: sign-in and its redirect, the master page for two users
 * with different roles and companies, breadcrumbs, logout, home, theme and link postbacks.
 * UserColumn reads sy_usr straight from the SQLite file named by SITE_DB through the sqlite3 tool,
 * to check what the pages wrote.
 */
using System.Diagnostics;
using Xunit;

public class FrameTests
{
    /// <summary>
    /// Each test user's password equals the user name.
    /// </summary>
    static async Task<Site> SignedIn(string user)
    {
        var site = new Site();
        await site.SignIn(user, user);
        return site;
    }

    static string Location(HttpResponseMessage response) => response.Headers.Location?.OriginalString;

    static string UserColumn(string column, string userid)
    {
        var sqlite = Process.Start(new ProcessStartInfo("sqlite3", [Environment.GetEnvironmentVariable("SITE_DB"), $"select {column} from sy_usr where af_row_id='{userid}'"]) { RedirectStandardOutput = true });
        // Output is trimmed, so a NULL or empty column reads as an empty string.
        string value = sqlite.StandardOutput.ReadToEnd().Trim();
        sqlite.WaitForExit();
        return value;
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        var response = await new Site().SignIn("demo", "wrong");
        // A refused sign-in re-renders the form with status 200 and does not redirect.
        Assert.Equal(200, (int)response.StatusCode);
        Assert.Contains("The user id or password is wrong.", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SignInLandsOnHomePageInsideTheFrame()
    {
        var site = new Site();
        // The stored password must not contain the plain text.
        Assert.DoesNotContain("demo", UserColumn("password", "u1"));
        // demo's home_page in sy_usr is Home.aspx?mn=M2, which Navigator returns.
        Assert.Equal("/Home.aspx?mn=M2", Location(await site.SignIn("demo", "demo")));
        string html = await site.Client.GetStringAsync("Home.aspx");
        Assert.Matches(@"<title>\s*MaxBlox\s*</title>", html);
        Assert.Contains("<span id=\"ctl00_lbl_user_name\">Demo User</span>", html);
        // The nested CityReport link comes from menuUrl's pageset_url branch, while Customers
        // falls back to DisplayGrid.aspx.
        Assert.Contains("<a class=\"popout level2\" href=\"DisplayGrid.aspx?mn=M2&amp;pgs_id=PS1\">Customers</a>", html);
        Assert.Contains("<a class=\"level3\" href=\"CityReport.aspx?mn=M3&amp;pgs_id=PS1\">Customers by city</a>", html);
        Assert.DoesNotContain("Administration", html);
        // The recent-visits menu lists M2, then M3, in order of latest access.
        Assert.Contains("<li><a class=\"level1\" href=\"DisplayGrid.aspx?mn=M2&amp;pgs_id=PS1\">Customers</a></li><li><a class=\"level1\" href=\"CityReport.aspx?mn=M3&amp;pgs_id=PS1\">Customers by city</a></li>", html);
        // Only quick_link rows appear, each anchor followed by a space.
        Assert.Contains("<div id=\"ctl00_ql\">Quick links: <a href='CityReport.aspx?mn=M3&pgs_id=PS1'>Customers by city</a> </div>", html);
        Assert.Contains("<img src='images/acme-logo.png' alt='logo' />", html);
        Assert.Contains("<td id=\"ctl00_tdcAD1\"><b>Ad one</b></td>", html);
        Assert.Contains("<td id=\"ctl00_tdcAD2\"><b>Ad two</b></td>", html);
        Assert.Contains("<span class=\"embed\">Chat with us</span>", html);
        // The feedback panel starts collapsed, so its div renders hidden.
        Assert.Contains("<div id=\"ctl00_div_feedback\" style=\"display:none;\">", html);
    }

    [Fact]
    public async Task FrameLeavesOutWhatTheUserHasNot()
    {
        var site = new Site();
        // This user has no home page, so Navigator falls back to plain Home.aspx.
        Assert.Equal("/Home.aspx", Location(await site.SignIn("model", "model")));
        string html = await site.Client.GetStringAsync("Home.aspx");
        Assert.Contains(">Administration</a>", html);
        Assert.DoesNotContain("Sales", html);
        // With no quick links the ql container is not rendered, and with no logo_url there is no
        // img.
        Assert.DoesNotContain("ctl00_ql", html);
        Assert.DoesNotContain("<img src='", html);
        Assert.DoesNotContain("Ad one", html);
    }

    [Fact]
    public async Task MenuIdGivesBreadcrumbOfItsAncestors()
    {
        var site = await SignedIn("demo");
        // The breadcrumb walks up from M3. The root Sales has no link, and each descendant links
        // to its URL.
        Assert.Contains("<div>Sales&nbsp;<b>>></b>&nbsp;<a href='DisplayGrid.aspx?mn=M2&pgs_id=PS1' >Customers</a>&nbsp;<b>>></b>&nbsp;<a href='CityReport.aspx?mn=M3&pgs_id=PS1' >Customers by city</a></div>",
            await site.Client.GetStringAsync("Home.aspx?mn=M3"));
    }

    [Fact]
    public async Task LogOutRecordsItAndEndsTheSession()
    {
        var site = await SignedIn("demo");
        // last_logout stays empty until the logout postback fills it.
        Assert.Equal("", UserColumn("last_logout", "u1"));
        Assert.Equal("/Logout.aspx?LG=default.aspx", Location(await site.PostBack("Home.aspx", "ctl00$lb_logout")));
        Assert.NotEqual("", UserColumn("last_logout", "u1"));
        Assert.Equal("/default.aspx", Location(await site.Client.GetAsync("Logout.aspx?LG=default.aspx")));
        // An absolute LG is refused and falls back to default.aspx.
        Assert.Equal("/default.aspx", Location(await site.Client.GetAsync("Logout.aspx?LG=http://example.com/")));
        // After logout the abandoned session no longer shows the user's name.
        Assert.DoesNotContain("Demo User", await (await site.Client.GetAsync("Home.aspx")).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task NgModelUserLogsOutToIndex()
    {
        var site = await SignedIn("model");
        // The model user logs out to index.aspx, not default.aspx.
        Assert.Equal("/Logout.aspx?LG=index.aspx", Location(await site.PostBack("Home.aspx", "ctl00$lb_logout")));
    }

    [Fact]
    public async Task HomeGoesToTheUsersHomePage()
    {
        var site = await SignedIn("demo");
        Assert.Equal("/Home.aspx?mn=M2", Location(await site.PostBack("Home.aspx", "ctl00$lb_home")));
    }

    [Fact]
    public async Task ThemeItemPutsItsStylesheetOnTheNextPage()
    {
        var site = await SignedIn("demo");
        Assert.DoesNotContain("GreenTheme", await site.Client.GetStringAsync("Home.aspx"));
        // Posting theme item 1 answers with a redirect, and the next page loads that theme's
        // stylesheet.
        Assert.Equal(302, (int)(await site.PostBack("Home.aspx", "ctl00$mnu_theme", "1")).StatusCode);
        Assert.Contains("App_Themes/GreenTheme/style.css", await site.Client.GetStringAsync("Home.aspx"));
    }

    [Fact]
    public async Task WizardAndMenuLinksRedirect()
    {
        var site = await SignedIn("demo");
        // LinkButton1 and LinkButton2 redirect to the wizard page and the menu page.
        Assert.Equal("/PagesetWizard.aspx", Location(await site.PostBack("Home.aspx", "ctl00$LinkButton1")));
        Assert.Equal("/MenuPage.aspx", Location(await site.PostBack("Home.aspx", "ctl00$LinkButton2")));
    }
}
