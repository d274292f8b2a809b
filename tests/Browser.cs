/*
 * Drives the running site over HTTP for tests. Each Browser holds one HttpClient whose cookie
 * container carries the session, and every request goes through Read, which keeps the response's
 * HTML and final URL. Press, Value, Shows and Rows all parse that last Html, so they act on
 * whatever page Open or the previous Press left. Table and Condition read the site's XML data file
 * directly, outside any session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// Uses the running site as a browser does: follows redirects, keeps the session cookie and
    /// posts the page's form with what it holds, plus the fields a test changes.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// Each instance has its own cookie container, so each Browser is a separate session kept
        /// across Open and Press.
        /// </summary>
        private readonly HttpClient m_Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        /// <summary>
        /// A new session on a site whose data is the seed again.
        /// </summary>
        public Browser()
        {
            // Overwrites the site's data file with the seed beside the test assembly, so each test
            // started this way sees the same data.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Welririx.xml"), SiteData, true);
        }

        /// <summary>
        /// Leaves the data file as it stands; the flag only tells this constructor apart from the
        /// public one.
        /// </summary>
        private Browser(bool p_bKeepData)
        {
        }

        /// <summary>
        /// A new session on the site's data as it stands.
        /// </summary>
        public static Browser Session()
        {
            return new Browser(true);
        }

        private static string SiteData
        {
            get { return Environment.GetEnvironmentVariable("WELRIRIX_SITE_DATA") ?? "/tmp/welririx-billing-site-8081/App_Data/Welririx.xml"; }
        }

        /// <summary>
        /// The condition XML the site's data holds for the task.
        /// </summary>
        public static string Condition(string p_sTaskKey)
        {
            // Single throws unless exactly one Task row has the key.
            return Table("Task").Rows.Cast<DataRow>().Single(r => (string)r["TaskKey"] == p_sTaskKey)["Condition"].ToString();
        }

        public static DataTable Table(string p_sTable)
        {
            DataSet lData = new DataSet();
            // Reads the whole file on each call, so it sees what the site has written since; a
            // table name not in the file gives null.
            lData.ReadXml(SiteData);
            return lData.Tables[p_sTable];
        }

        public static string Site
        {
            get { return Environment.GetEnvironmentVariable("WELRIRIX_SITE") ?? "http://127.0.0.1:8081"; }
        }

        public string Html { get; private set; }
        public Uri Url { get; private set; }

        public Browser Open(string p_sPath)
        {
            return Read(m_Client.GetAsync(Site + p_sPath).Result);
        }

        /// <summary>
        /// Presses the button that names the handler; a null value unticks a check box.
        /// </summary>
        public Browser Press(string p_sHandler, params string[] p_arrNameValues)
        {
            Dictionary<string, string> lFields = Fields();
            // The arguments are name, value pairs, so the loop steps by two.
            for (int i = 0; i < p_arrNameValues.Length; i += 2)
            {
                // Finds the page's full name that equals the given one or ends in $ and it, so
                // Amount finds ctl00$Amount; the first match wins, and with none the name is
                // posted as given.
                Match lName = Regex.Match(Html, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(p_arrNameValues[i]) + ")\"");
                string lsName = lName.Success ? lName.Groups[1].Value : p_arrNameValues[i];
                lFields[lsName] = p_arrNameValues[i + 1];
            }
            lFields["__handler"] = p_sHandler;
            // The action is decoded because it is HTML-encoded in the page, then resolved against
            // the current URL.
            string lsAction = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            // Null values are left out of the post, which is how an unticked check box is sent.
            FormUrlEncodedContent lContent = new FormUrlEncodedContent(lFields.Where(f => f.Value != null));
            return Read(m_Client.PostAsync(new Uri(Url, lsAction), lContent).Result);
        }

        public string Value(string p_sName)
        {
            string lsValue;
            // Takes the exact name or a decorated one ending in $ and the name; with neither,
            // null.
            return Fields().TryGetValue(Fields().Keys.FirstOrDefault(k => k == p_sName || k.EndsWith("$" + p_sName)) ?? p_sName, out lsValue) ? lsValue : null;
        }

        public bool Shows(string p_sName)
        {
            return Regex.IsMatch(Html, "name=\"([^\"]*\\$)?" + Regex.Escape(p_sName) + "\"");
        }

        /// <summary>
        /// The cells of the rows of the page's grid, header row left out.
        /// </summary>
        public List<string[]> Rows()
        {
            // The outer capture starts after a row's first td, so header rows are skipped and the
            // first cell only matches the ^ alternative: for <tr><td>A</td><td>B</td></tr> it
            // gives A, then B. Without Singleline a row must sit on one line.
            return Regex.Matches(Html, "<tr><td>(.*?)</tr>").Cast<Match>()
                .Select(m => Regex.Matches(m.Groups[1].Value, "<td>(.*?)</td>|^(.*?)</td>").Cast<Match>()
                    .Select(c => HttpUtility.HtmlDecode(c.Groups[1].Value + c.Groups[2].Value)).ToArray()).ToList();
        }

        private Browser Read(HttpResponseMessage p_Response)
        {
            // The body is read before the status check so the exception carries the server's error
            // page.
            Html = p_Response.Content.ReadAsStringAsync().Result;
            // After redirects this is the last request's address, against which Press resolves the
            // action.
            Url = p_Response.RequestMessage.RequestUri;
            if (!p_Response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(p_Response.StatusCode + " from " + Url + ": " + Html);
            }
            return this;
        }

        private Dictionary<string, string> Fields()
        {
            Dictionary<string, string> lFields = new Dictionary<string, string>();
            foreach (Match lInput in Regex.Matches(Html, "<input([^>]*)>"))
            {
                string lsName = Attribute(lInput.Groups[1].Value, "name");
                string lsType = Attribute(lInput.Groups[1].Value, "type");
                bool lbChecked = lInput.Groups[1].Value.Contains("checked");
                // As a browser does, disabled inputs are skipped and check boxes and radios count
                // only when checked.
                if (lsName != null && !lInput.Groups[1].Value.Contains("disabled") && ((lsType != "checkbox" && lsType != "radio") || lbChecked))
                {
                    lFields[lsName] = Attribute(lInput.Groups[1].Value, "value") ?? "";
                }
            }
            foreach (Match lSelect in Regex.Matches(Html, "<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                Match lOption = Regex.Match(lSelect.Groups[2].Value, "<option([^>]*selected[^>]*)>");
                // With no selected option the first counts; a select without options is left out.
                lOption = lOption.Success ? lOption : Regex.Match(lSelect.Groups[2].Value, "<option([^>]*)>");
                if (lOption.Success)
                {
                    // An option without a value gives null, which Press drops.
                    lFields[Attribute(lSelect.Groups[1].Value, "name")] = Attribute(lOption.Groups[1].Value, "value");
                }
            }
            return lFields;
        }

        private static string Attribute(string p_sAttributes, string p_sName)
        {
            Match lMatch = Regex.Match(p_sAttributes, "\\b" + p_sName + "=\"([^\"]*)\"");
            return lMatch.Success ? HttpUtility.HtmlDecode(lMatch.Groups[1].Value) : null;
        }
    }
}
