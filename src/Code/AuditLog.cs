/*
 * Writes the current local time into last_logout of the sy_usr row whose af_row_id is the session
 * userid.
 */
using System;
using System.Web;

public class AuditLog
{
    public void updateUserInCompany()
    {
        new HDDatabase().GetDataset("update sy_usr set last_logout='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where af_row_id='" + HttpContext.Current.Session["userid"].ToString().Replace("'", "''") + "'");
    }
}
