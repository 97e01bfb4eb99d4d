/*
 * Appends a timestamped line to App_Data/log.txt under the application root and swallows any write
 * failure, so logging does not throw to its caller.
 */
using System;
using System.IO;
using System.Web;

public class LogWriter
{
    public static void WriteLog(string message)
    {
        try
        {
            File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }
}
