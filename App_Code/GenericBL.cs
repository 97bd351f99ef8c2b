/*
 * Shared web-tier helpers: a response carrying a status flag, a DataSet and message texts; an
 * admin flag read from appSettings; the signed-in user kept in session under LoggedinUser, with
 * its ids and database connection string; the query string; message texts found by code in
 * App_Data/Messages.xml; and an error log appended to App_Data/ErrorLog.txt. The session,
 * query-string, message and log helpers read HttpContext.Current, so they need a live request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        public bool ResponseStatus { get; set; }
        public DataSet ResponseDataset { get; set; }
        /// <summary>
        /// Get-only and created with the object, so callers only add to it and it is never null.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();
    }

    public static class GenericConfigManager
    {
        /// <summary>
        /// Web.config's IsAdminUser: an admin places orders for a client chosen in the client bar.
        /// </summary>
        public static bool IsAdminUser
        {
            // Convert.ToBoolean gives false when the setting is missing and throws on any text
            // other than true or false, in any letter case.
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["IsAdminUser"]); }
        }
    }

    public class UserInfo
    {
        public string MFConString { get; set; }
    }

    public class LoggedinUser
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string XPlazaGroupId { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public static class SessionManager
    {
        public static LoggedinUser GetLoggedinUser
        {
            // Null when nothing is stored under the key, as before sign-in.
            get { return (LoggedinUser)HttpContext.Current.Session["LoggedinUser"]; }
        }
    }

    public static class RequestManager
    {
        public static NameValueCollection GetNameValueCollection()
        {
            NameValueCollection nvcQuery = HttpContext.Current.Request.QueryString;
            // An empty query string yields null, not an empty collection, so a caller must check
            // for null before reading keys.
            return nvcQuery.Count > 0 ? nvcQuery : null;
        }
    }

    public static class MsgManager
    {
        /// <summary>
        /// The text of a message code, from App_Data/Messages.xml.
        /// </summary>
        public static string GetMsgCodeValue(string strMsgCode)
        {
            XmlDocument xmlMessages = new XmlDocument();
            xmlMessages.Load(HttpContext.Current.Server.MapPath("~/App_Data/Messages.xml"));
            // The code is placed inside a single-quoted XPath literal. An unknown code makes
            // SelectSingleNode return null, and reading InnerText then throws. The file is loaded
            // again on every call.
            return xmlMessages.SelectSingleNode("/Messages/Msg[@Code='" + strMsgCode + "']").InnerText;
        }
    }

    public static class ErrorLog
    {
        public static void WriteLog(string strPage, string strMethod, string strText)
        {
            // Each entry is one line: local time, page, method, a colon and the text.
            // AppendAllText creates the file when it is absent.
            File.AppendAllText(HttpContext.Current.Server.MapPath("~/App_Data/ErrorLog.txt"), DateTime.Now + " " + strPage + " " + strMethod + ": " + strText + Environment.NewLine);
        }
    }
}
