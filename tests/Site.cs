/*
 * Test HTTP client for the site at SITE_URL or a local default. It keeps cookies so a session
 * lasts across calls, and it does not follow redirects, so tests can read Location.
 */
using System.Net;
using System.Text.RegularExpressions;

public class Site
{
    public readonly HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/")
    };

    public static Task<string> Get(string path) => new Site().Client.GetStringAsync(path);

    public async Task<HttpResponseMessage> PostBack(string path, string target, string argument = "", params string[] fields)
    {
        string html = await Client.GetStringAsync(path);
        // Copies each hidden input, such as view state, from the freshly fetched page into the
        // form.
        var form = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        // fields come as name, value pairs, so an odd count throws on the last name.
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return await Client.PostAsync(path, new FormUrlEncodedContent(form));
    }

    public Task<HttpResponseMessage> SignIn(string user, string password) =>
        PostBack("default.aspx", "", "", "txt_user", user, "txt_pwd", password, "btn_login", "Sign in");
}
