/*
 * Checks the editor control's server rendering and postback handling over plain HTTP, with no
 * browser. The constructor loads Default.aspx in a new WebSession for each test, so PostBack has
 * that page's hidden fields, ViewState among them, to send back. Post returns the Result span's
 * text, where the page reports the outcome of the save, open and ReadWeb actions. Text reads the
 * editor's textarea from the last page and HTML-decodes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace WQeditor.Tests
{
    /// <summary>The control's server side, through the example page over HTTP.</summary>
    [Collection("site")]
    public class ControlTests
    {
        readonly SiteFixture site;
        readonly WebSession web;

        public ControlTests(SiteFixture site)
        {
            this.site = site;
            web = site.Session();
            web.Get("Default.aspx");
        }

        string Post(Dictionary<string, string> fields)
        {
            web.PostBack("Default.aspx", fields);
            // The non-greedy group stops at the first closing span. The result is empty when the
            // page has no Result span.
            return Regex.Match(web.Page, "<span id=\"Result\">(.*?)</span>").Groups[1].Value;
        }

        /// <summary>
        /// Singleline lets the match cross line breaks in the text. Decoding undoes the encoding
        /// the control applies, so Text gives back the posted HTML.
        /// </summary>
        string Text => WebUtility.HtmlDecode(Regex.Match(web.Page, "<textarea name=\"Editor1\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);

        [Fact]
        public void RendersTheEditorWithTheSkinAndSetsItsCookies()
        {
            Assert.Contains("<div class=\"WQeditor\" style=\"width:700px\" ", web.Page);
            Assert.Contains("<div class=\"WQeditor_Box\" style=\"height:300px\">", web.Page);
            Assert.Contains(".WQeditor{font-family:\"Tahoma\",\"Arial\",\"Verdana\";display:block;background-color:#e9f7f0;border:solid 1px #c9e9d8;", web.Page);
            Assert.Contains("id=\"WQeditorIframeEditor1\"", web.Page);
            Assert.Contains("<textarea name=\"Editor1\" id=\"Editor1\"", web.Page);
            // These cookies come with the first GET and stay in the session's container.
            Assert.Equal("IsOK", web.Cookie("IsInsertFile"));
            Assert.Equal("2", web.Cookie("WQeditorStyle"));
        }

        [Fact]
        public void PostedHtmlComesBackEncodedAsTextAndStaysInViewState()
        {
            // The ampersand and the tags together check that both kinds of character are encoded
            // in the textarea.
            const string html = "<p>你好 & <b>WQ</b></p>";
            Post(new() { ["Editor1"] = html });
            Assert.Contains("&lt;p&gt;你好 &amp; &lt;b&gt;WQ&lt;/b&gt;&lt;/p&gt;</textarea>", web.Page);
            Post(new() { ["FileName"] = "x" }); // no editor field: Text comes from ViewState
            Assert.Equal(html, Text);

            web.Get("TwoEditors.aspx"); // an editor inside a naming container posts under its UniqueID
            // The posted name is read from the page because it carries the container's prefix.
            var name = Regex.Match(web.Page, "<textarea name=\"([^\"]*)\" id=\"Editor2\"").Groups[1].Value;
            web.PostBack("TwoEditors.aspx", new Dictionary<string, string> { [name] = html });
            Assert.Contains("&lt;p&gt;你好 &amp; &lt;b&gt;WQ&lt;/b&gt;&lt;/p&gt;</textarea>", web.Page);
        }

        [Fact]
        public void SaveWritesTheFileAndTheOpenPostBackReadsItBack()
        {
            // A GUID makes the file name unique to this run.
            var name = "save-" + Guid.NewGuid().ToString("N") + ".html";
            var path = Path.Combine(site.Site, name);
            try
            {
                Assert.Equal("SaveFile: True", Post(new() { ["Editor1"] = "<i>one</i>", ["FileName"] = name, ["Save"] = "Save" }));
                // The second save overwrites the first, as the file's contents show.
                Assert.Equal("SaveFile: True", Post(new() { ["Editor1"] = "<i>two</i>", ["FileName"] = name, ["Save"] = "Save" }));
                Assert.Equal("<i>two</i>", File.ReadAllText(path));
                // The page renders a postback that targets Editor1. Posting __EVENTTARGET below
                // does what that script would, and the editor's text is replaced by the file's
                // contents.
                Assert.Contains("__doPostBack('Editor1','')", web.Page);
                Assert.Equal("ReadFile: True", Post(new() { ["Editor1"] = "changed", ["FileName"] = name, ["__EVENTTARGET"] = "Editor1" }));
                Assert.Equal("<i>two</i>", Text);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void OpenOfAMissingFileReturnsFalseAndKeepsTheText()
        {
            // When the file is missing, the open reports False and the posted text is left as it
            // was.
            Assert.Equal("ReadFile: False", Post(new() { ["Editor1"] = "kept", ["FileName"] = "missing.html", ["__EVENTTARGET"] = "Editor1" }));
            Assert.Equal("kept", Text);
        }

        [Fact]
        public void ReadWebFillsTheEditorFromAnAddressAndFailsOnAClosedPort()
        {
            var name = "web-" + Guid.NewGuid().ToString("N") + ".html";
            var path = Path.Combine(site.Site, name);
            File.WriteAllText(path, "<h1>网页</h1>");
            try
            {
                for (var i = 0; i < 3; i++) // each read gives its connection back for the next
                    Assert.Equal("ReadWeb: True", Post(new() { ["Address"] = new Uri(site.Base, name).ToString(), ["Web"] = "ReadWeb" }));
                Assert.Equal("<h1>网页</h1>", Text);
                // Nothing listens on loopback port 1, so the read fails. With no Editor1 field
                // posted, the text stays the earlier read, restored from ViewState.
                Assert.Equal("ReadWeb: False", Post(new() { ["Address"] = "http://127.0.0.1:1/", ["Web"] = "ReadWeb" }));
                Assert.Equal("<h1>网页</h1>", Text);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void AllowedUploadTypesReachTheCookie()
        {
            // The cookie carries the allowed extensions joined by bars.
            Assert.Equal(".jpg|.png|.gif|.txt", web.Cookie("WQeditorFileExt"));
        }
    }
}
