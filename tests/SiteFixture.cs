/*
 * Starts one copy of the example site for the whole "site" collection and gives each test a
 * browser or an HTTP session bound to it. The constructor climbs from the test binary's folder to
 * the first folder holding start.sh and copies TwoEditors.aspx into its site folder. It runs
 * start.sh on two free loopback ports, then polls Default.aspx every half second until it answers
 * OK. Dispose stops the script and removes the copied page. WebSession keeps cookies and the last
 * page, so PostBack can send that page's form back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using OpenQA.Selenium.Chrome;
using Xunit;

namespace WQeditor.Tests
{
    /// <summary>Starts the example site, with the test page TwoEditors.aspx, by start.sh on free loopback ports and stops it after the tests.</summary>
    public sealed class SiteFixture : IDisposable
    {
        public string Site { get; }
        public Uri Base { get; }
        readonly Process server;

        public SiteFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root);
            Site = Path.Combine(root, "site");
            // Overwriting lets a copy left by an earlier run be replaced.
            File.Copy(Path.Combine(root, "tests", "TwoEditors.aspx"), Path.Combine(Site, "TwoEditors.aspx"), true);
            // One port is for HTTP, and the other goes to the script as the FastCGI port.
            int port = FreePort(), fastcgi = FreePort();
            Base = new Uri($"http://127.0.0.1:{port}/");
            var start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh")) { RedirectStandardOutput = true };
            start.Environment["WQEDITOR_PORT"] = port.ToString();
            start.Environment["WQEDITOR_FASTCGI_PORT"] = fastcgi.ToString();
            server = Process.Start(start);
            // The script's output is read without a handler, which keeps its pipe draining.
            server.BeginOutputReadLine();
            using var http = new HttpClient();
            for (var deadline = DateTime.Now.AddMinutes(3); ; Thread.Sleep(500))
            {
                // Connection errors arrive wrapped in an AggregateException through Result and
                // count as not ready yet. The loop fails at once if the script exits, or after
                // three minutes.
                try { if (http.GetAsync(new Uri(Base, "Default.aspx")).Result.StatusCode == HttpStatusCode.OK) break; }
                catch (AggregateException) { }
                if (server.HasExited || DateTime.Now > deadline) throw new Exception("the site did not start");
            }
        }

        static int FreePort()
        {
            // Port 0 has the system pick a free port, which is released at once for the server to
            // take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A client of the site that keeps its cookies and the last page it read, as a browser does.</summary>
        public WebSession Session() => new WebSession(Base);

        public ChromeDriver Browser()
        {
            var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            options.AddArguments("--headless", "--no-sandbox", "--disable-gpu", "--disable-background-networking",
                "--disable-component-update", "--disable-sync", "--window-size=1200,900");
            var service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
            service.HideCommandPromptWindow = true;
            var driver = new ChromeDriver(service, options);
            // The implicit wait makes FindElement retry for up to five seconds, covering popups
            // and pages still loading after a postback.
            driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(5);
            return driver;
        }

        public void Dispose()
        {
            Process.Start("kill", server.Id.ToString()).WaitForExit(); // start.sh stops its servers and removes its folder
            // If the script has not ended within ten seconds, its whole process tree is killed.
            if (!server.WaitForExit(10000)) server.Kill(entireProcessTree: true);
            File.Delete(Path.Combine(Site, "TwoEditors.aspx"));
        }
    }

    public sealed class WebSession
    {
        public readonly CookieContainer Cookies = new CookieContainer();
        public readonly HttpClient Http;
        /// <summary>
        /// Page is replaced by every Get and PostBack.
        /// </summary>
        public string Page = "";

        public WebSession(Uri site)
        {
            Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { BaseAddress = site };
        }

        /// <summary>
        /// Returns null when the site has not set that cookie.
        /// </summary>
        public string Cookie(string name) => Cookies.GetCookies(Http.BaseAddress)[name]?.Value;

        public string Get(string url) => Page = Http.GetStringAsync(url).Result;

        /// <summary>Posts the last page's form back: its hidden and text fields, then the given fields, and a file when one is named.</summary>
        public string PostBack(string url, IDictionary<string, string> fields, string fileField = null, string fileName = null)
        {
            var form = new Dictionary<string, string>();
            // Only input tags are scanned, so a textarea's text, such as the editor's, must be
            // given in fields.
            foreach (Match input in Regex.Matches(Page, "<input [^>]*>"))
            {
                string Attribute(string name) => Regex.Match(input.Value, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
                // Submit buttons are left out, so only a button named in fields fires its server
                // event.
                if (Attribute("type") is "hidden" or "text")
                    form[Attribute("name")] = WebUtility.HtmlDecode(Attribute("value"));
            }
            // The given fields override any field read from the page.
            foreach (var field in fields) form[field.Key] = field.Value;
            HttpContent content = new FormUrlEncodedContent(form);
            // When a file is named, the same fields are sent as multipart form data, and a
            // three-byte body is attached under fileField.
            if (fileField != null)
            {
                var multipart = new MultipartFormDataContent();
                foreach (var field in form) multipart.Add(new StringContent(field.Value), field.Key);
                multipart.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), fileField, fileName);
                content = multipart;
            }
            return Page = Http.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
