/*
 * Signs a user in: looks up sy_usr by user_id, checks the password against a stored PBKDF2 hash,
 * puts the user's ids in session and redirects to the user's home page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Web.UI.WebControls;

public partial class _default : System.Web.UI.Page
{
    protected TextBox txt_user;
    protected TextBox txt_pwd;
    protected Label lbl_msg;

    protected void btn_login_Click(object sender, EventArgs e)
    {
        DataRow dr = new HDDatabase().GetTableRow("select * from sy_usr where user_id='" + txt_user.Text.Replace("'", "''") + "'");
        if (dr == null || !PasswordMatches(txt_pwd.Text, dr["password"].ToString()))
        {
            lbl_msg.Text = "The user id or password is wrong.";
            return;
        }
        // Session userid holds af_row_id, the key that Navigator, security and AuditLog look users
        // up by.
        Session["userid"] = dr["af_row_id"].ToString();
        Session["user_name"] = dr["user_name"].ToString();
        Session["roleid"] = dr["role_id"].ToString();
        Session["company_id"] = dr["company_id"].ToString();
        Session["servercon"] = ConfigurationManager.ConnectionStrings["servercon"].ConnectionString;
        Response.Redirect(new Navigator().getUserHomePage());
    }

    static bool PasswordMatches(string password, string stored)
    {
        // The stored form is a base64 salt, a colon, then a base64 hash. The password is derived
        // with PBKDF2-SHA256 over 10000 iterations into 32 bytes and compared as base64.
        string[] saltAndHash = stored.Split(':');
        using (var kdf = new Rfc2898DeriveBytes(password, Convert.FromBase64String(saltAndHash[0]), 10000, HashAlgorithmName.SHA256))
            return Convert.ToBase64String(kdf.GetBytes(32)) == saltAndHash[1];
    }
}
