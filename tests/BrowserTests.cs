/*
 * Drives the editor in headless Chromium against the running example site, with a new browser for
 * each test: the constructor opens Default.aspx and Dispose quits the browser. Tests type into the
 * editor's frame and click toolbar links or menu frames. They then read the frame's HTML through
 * script, or read the page's fields after a postback. Until polls because a click takes effect
 * only after Selenium's call has returned. Any step that enters a frame switches back to the
 * default content before the top page is read.
 */
using System;
using System.IO;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using Xunit;

namespace WQeditor.Tests
{
    /// <summary>The editor's script and its two frames, in Chromium on the example page.</summary>
    [Collection("site")]
    public class BrowserTests : IDisposable
    {
        readonly SiteFixture site;
        /// <summary>
        /// xUnit builds this class once per test, so each test gets its own browser, which Dispose
        /// quits.
        /// </summary>
        readonly ChromeDriver browser;

        /// <summary>
        /// The fixture is shared by every class in the "site" collection, so all of them use one
        /// running server.
        /// </summary>
        public BrowserTests(SiteFixture site)
        {
            this.site = site;
            browser = site.Browser();
            browser.Navigate().GoToUrl(new Uri(site.Base, "Default.aspx"));
        }

        public void Dispose() => browser.Quit();

        /// <summary>Types into the editor and selects all of its text.</summary>
        void Type(string text)
        {
            // The frame name is WQeditorIframe followed by the control id, which matches the
            // iframe id that ControlTests finds in the rendered page.
            browser.SwitchTo().Frame("WQeditorIframeEditor1");
            var body = browser.FindElement(By.TagName("body"));
            body.Click();
            body.SendKeys(text);
            // Selecting all leaves the typed text selected, so the next toolbar command applies to
            // it. Leaving the frame lets the toolbar lookups that follow search the top page.
            body.SendKeys(Keys.Control + "a");
            browser.SwitchTo().DefaultContent();
        }

        /// <summary>Reads until the value passes, five seconds at most: a javascript: link runs after its click
        /// has returned, and a postback replaces the page after it.</summary>
        T Until<T>(Func<T> read, Func<T, bool> done)
        {
            var wait = new WebDriverWait(browser, TimeSpan.FromSeconds(5));
            // A stale element during a postback, or an alert that is not open yet, counts as a
            // read that is not done rather than as a failure.
            wait.IgnoreExceptionTypes(typeof(StaleElementReferenceException), typeof(NoAlertPresentException));
            T value = default;
            // value keeps the last successful read. On timeout the exception is swallowed and that
            // value is returned, so the caller's assertion shows what was really there. If no read
            // ever succeeded, default is returned.
            try { wait.Until(_ => done(value = read())); } catch (WebDriverTimeoutException) { }
            return value;
        }

        /// <summary>
        /// Waits for an alert or prompt to open and switches to it. It yields null if none opens
        /// within five seconds.
        /// </summary>
        IAlert Alert() => Until(() => browser.SwitchTo().Alert(), alert => alert != null);

        /// <summary>
        /// WQeditorEdit is a page global whose document is the editor frame's, so this reads the
        /// editor's markup from the top page without switching frames.
        /// </summary>
        string EditorHtml() => (string)browser.ExecuteScript("return WQeditorEdit.document.body.innerHTML;");

        /// <summary>
        /// The alt text goes into the XPath between single quotes, so it must not contain one.
        /// </summary>
        void Tool(string alt) => browser.FindElement(By.XPath("//div[@class='WQeditor_Bar']/a[img[@alt='" + alt + "']]")).Click();

        /// <summary>
        /// The driver is left inside the popup's iframe, and the caller must switch back to the
        /// default content itself.
        /// </summary>
        void OpenMenuFrame(string id)
        {
            browser.FindElement(By.Id(id)).Click();
            browser.SwitchTo().Frame(browser.FindElement(By.CssSelector(".WQeditor_tipop iframe")));
        }

        [Fact]
        public void FormatAndColourAreSavedAsText()
        {
            Type("粗体");
            Tool("加粗");
            browser.FindElement(By.Id("WQeditor_Face_Color")).Click();
            browser.FindElement(By.CssSelector(".WQeditor_tipop a[href*='#fd2300']")).Click();
            // Waits for the colour to reach the frame before saving, because the colour link's
            // script runs after the click returns.
            Until(EditorHtml, html => html.Contains("#fd2300"));
            browser.FindElement(By.Id("Save")).Click();
            // The Save postback replaces the page, so the test waits until the new page's Result
            // span has text.
            Assert.Contains("SaveFile: True", Until(() => browser.FindElement(By.Id("Result")).Text, result => result != ""));
            var text = browser.FindElement(By.Id("Editor1")).GetDomProperty("value");
            Assert.Contains("<b>", text);
            Assert.Contains("#fd2300", text);
            Assert.Contains("粗体", text);
            // Removes content.html from the site folder so that later runs start without it.
            File.Delete(Path.Combine(site.Site, "content.html"));
        }

        [Fact]
        public void EachEditorsToolbarAndTextStayItsOwn()
        {
            // TwoEditors.aspx is copied into the site by SiteFixture before any test runs.
            browser.Navigate().GoToUrl(new Uri(site.Base, "TwoEditors.aspx"));
            Type("第一");
            Tool("加粗");
            // This page is read through the frame's name, WQeditorIframeEditor1, and not through
            // WQeditorEdit.
            Until(() => (string)browser.ExecuteScript("return WQeditorIframeEditor1.document.body.innerHTML;"), html => html.Contains("<b>"));
            browser.FindElement(By.Id("Save")).Click();
            // Comparing the whole value shows that only Editor1's bold text was posted into it,
            // with nothing from the second editor.
            Assert.Equal("<b>第一</b>", Until(() => browser.FindElement(By.Id("Editor1")).GetDomProperty("value"), text => text != ""));
        }

        [Fact]
        public void HyperlinkPromptRefusesAMalformedAddress()
        {
            Type("link");
            Tool("插入超级链接");
            var prompt = Alert();
            prompt.SendKeys("not a link");
            prompt.Accept();
            // A malformed address is answered with a second alert, and no link is inserted.
            var alert = Alert();
            Assert.Equal("超级链接地址错误", alert.Text);
            alert.Accept();
            Assert.DoesNotContain("<a ", EditorHtml());
            Tool("插入超级链接");
            prompt = Alert();
            prompt.SendKeys("http://www.example.com");
            prompt.Accept();
            // A valid address wraps the selected text in an anchor.
            Assert.Contains("<a href=\"http://www.example.com\">link</a>", Until(EditorHtml, html => html.Contains("<a ")));
        }

        [Fact]
        public void CodeModeShowsTheHtmlAsTextAndDesignModeRestoresIt()
        {
            Type("code");
            Tool("加粗");
            var html = Until(EditorHtml, text => text.Contains("<b>"));
            browser.FindElement(By.LinkText("代码模式")).Click();
            // In code mode the frame shows the markup as its text, so its innerText equals the
            // innerHTML captured before.
            Assert.Equal(html, Until(() => (string)browser.ExecuteScript("return WQeditorEdit.document.body.innerText;"), text => text == html));
            Assert.False(browser.FindElement(By.ClassName("WQeditor_Bar")).Displayed);
            browser.FindElement(By.LinkText("设计模式")).Click();
            // Design mode parses that text again and gives back the same HTML.
            Assert.Equal(html, Until(EditorHtml, text => text == html));
            Assert.True(browser.FindElement(By.ClassName("WQeditor_Bar")).Displayed);
        }

        [Fact]
        public void InsertTableMakesTheChosenRowsAndColumns()
        {
            // An empty string only clicks into the frame, placing the caret in an empty body for
            // the table.
            Type("");
            OpenMenuFrame("WQeditor_Insert_Table");
            browser.FindElement(By.Id("rows")).Clear();
            browser.FindElement(By.Id("rows")).SendKeys("2");
            browser.FindElement(By.Id("cols")).Clear();
            browser.FindElement(By.Id("cols")).SendKeys("3");
            browser.FindElement(By.Id("insert")).Click();
            browser.SwitchTo().DefaultContent();
            // ExecuteScript returns JavaScript numbers as long, hence 2L and 6L. Two rows of three
            // cells make six td elements.
            Assert.Equal(2L, browser.ExecuteScript("return WQeditorEdit.document.querySelectorAll('table tr').length;"));
            Assert.Equal(6L, browser.ExecuteScript("return WQeditorEdit.document.querySelectorAll('table td').length;"));
        }

        [Fact]
        public void ServerResourceMenuInsertsAnImageFromAFolder()
        {
            var folder = "img's-" + Guid.NewGuid().ToString("N"); // a quote in a name must not break the list's script
            Directory.CreateDirectory(Path.Combine(site.Site, folder));
            File.WriteAllText(Path.Combine(site.Site, folder, "pic.png"), "png");
            try
            {
                Type("");
                OpenMenuFrame("WQeditor_Insert_AdminFile");
                // The folder name contains a single quote, so this XPath wraps it in double
                // quotes. Double-clicking a folder opens it, and double-clicking a file inserts
                // it.
                new Actions(browser).DoubleClick(browser.FindElement(By.XPath("//div[label=\"" + folder + "\"]"))).Perform();
                new Actions(browser).DoubleClick(browser.FindElement(By.XPath("//div[label='pic.png']"))).Perform();
                browser.SwitchTo().DefaultContent();
                // The image src is rooted at the site: a slash, the folder, then the file.
                Assert.Contains("<img src=\"/" + folder + "/pic.png\"", EditorHtml());
            }
            finally { Directory.Delete(Path.Combine(site.Site, folder), true); }
        }
    }
}
