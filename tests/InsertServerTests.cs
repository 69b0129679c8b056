/*
 * Exercises the server-resource page, which lists, adds, renames, deletes and uploads files under
 * the site folder, all over HTTP in one session. The constructor loads Default.aspx first, because
 * the page answers nothing to a session that has not shown the editor. It then builds a new folder
 * named by top, holding sub, a.png and b.txt, which Dispose deletes. Get passes top plus an
 * optional subfolder as wurl, and Hidden reads the page's backPath and currentPath fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WQeditor.Tests
{
    /// <summary>WQeditor/WQeditorInsertServer.aspx over HTTP, in a session where the example page has shown the editor.</summary>
    [Collection("site")]
    public class InsertServerTests : IDisposable
    {
        const string Url = "WQeditor/WQeditorInsertServer.aspx";
        readonly SiteFixture site;
        readonly WebSession web;
        /// <summary>
        /// top is a path from the site root that starts with a slash, unique to each test instance.
        /// </summary>
        readonly string top = "/srv-" + Guid.NewGuid().ToString("N");
        readonly string dir;

        public InsertServerTests(SiteFixture site)
        {
            this.site = site;
            web = site.Session();
            web.Get("Default.aspx");
            // dir is the same folder on disk: the site folder followed by top.
            dir = site.Site + top;
            Directory.CreateDirectory(dir + "/sub");
            File.WriteAllText(dir + "/a.png", "png");
            File.WriteAllText(dir + "/b.txt", "txt");
        }

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// The requested page is also kept in web.Page for Hidden and the assertions.
        /// </summary>
        string Get(string query, string folder = "") => web.Get(Url + "?wurl=" + Uri.EscapeDataString(top + folder) + query);

        /// <summary>
        /// The pattern expects the id, name and value attributes in that order.
        /// </summary>
        string Hidden(string id) => Regex.Match(web.Page, "id=\"" + id + "\" name=\"" + id + "\" value=\"([^\"]*)\"").Groups[1].Value;

        [Fact]
        public void AnswersNothingOutsideAnEditorSession()
        {
            // A new session never loaded Default.aspx, so the page returns an empty body.
            Assert.Equal("", site.Session().Get(Url));
        }

        [Fact]
        public void ListsFoldersAndFilesWithIconsOrThumbnails()
        {
            // With no wurl the root is listed, so top appears as a folder and the back path is
            // "/".
            web.Get(Url);
            Assert.Contains("<div ondblclick=\"openDir('" + top + "')\" onclick=\"selectDir('" + top + "',this)\">", web.Page);
            Assert.Equal("/", Hidden("backPath"));

            Get("");
            Assert.Equal("/", Hidden("backPath"));
            Assert.Equal(top, Hidden("currentPath"));
            Assert.Contains("openDir('" + top + "/sub')", web.Page);
            // a.png is shown with image.gif, and b.txt with notepad.gif.
            Assert.Contains("<div ondblclick=\"SelectInsertFile('" + top + "/a.png','.png')\" onclick=\"selectDir('" + top + "/a.png',this)\"><img src=\"image/server/image.gif\"", web.Page);
            Assert.Contains("<img src=\"image/server/notepad.gif\"", web.Page);

            // One level down, the back path returns to top.
            Get("", "/sub");
            Assert.Equal(top, Hidden("backPath"));

            Get("&fileshowico=image");
            // With thumbnails on, an image's src is "../" followed by top without its slash, which
            // points from the page's own folder back to the site root. Other files keep their
            // icons.
            Assert.Contains("<img src=\"../" + top.Substring(1) + "/a.png\"", web.Page);
            Assert.Contains("<img src=\"image/server/notepad.gif\"", web.Page);
            Assert.Contains("ImageExt('pic')", web.Page);
        }

        [Fact]
        public void AddsAFolderOnceThenAlerts()
        {
            Get("&action=add&dirname=new");
            Assert.True(Directory.Exists(dir + "/new"));
            Assert.DoesNotContain("alert(", web.Page);
            // Adding the same name again alerts instead of creating it.
            Get("&action=add&dirname=new");
            Assert.Contains("alert('这个文件夹已存在')", web.Page);
        }

        [Fact]
        public void RenamesAFolderAndAFile()
        {
            Directory.CreateDirectory(dir + "/sub/sub"); // only the last name of the path changes
            // cdirname is the item's full site path and dirname is its new last name. The listing
            // is of /sub, where the item lives.
            Get("&action=ren&cdirname=" + Uri.EscapeDataString(top + "/sub/sub") + "&dirname=inner", "/sub");
            Assert.True(Directory.Exists(dir + "/sub/inner"));
            Get("&action=ren&cdirname=" + Uri.EscapeDataString(top + "/sub") + "&dirname=renamed");
            // Files are renamed by the same action as folders.
            Get("&action=ren&cdirname=" + Uri.EscapeDataString(top + "/b.txt") + "&dirname=c.txt");
            Assert.True(Directory.Exists(dir + "/renamed") && !Directory.Exists(dir + "/sub"));
            Assert.True(File.Exists(dir + "/c.txt") && !File.Exists(dir + "/b.txt"));
            // The page that comes back lists the folder under its new name.
            Assert.Contains("<label>renamed</label>", web.Page);
        }

        [Fact]
        public void DeletesAFolderAndAFile()
        {
            // ddirname is the item's full site path, for folders and files alike.
            Get("&action=delete&ddirname=" + Uri.EscapeDataString(top + "/sub"));
            Get("&action=delete&ddirname=" + Uri.EscapeDataString(top + "/b.txt"));
            Assert.False(Directory.Exists(dir + "/sub"));
            Assert.False(File.Exists(dir + "/b.txt"));
            // The listing returned after the delete no longer shows the file.
            Assert.DoesNotContain("<label>b.txt</label>", web.Page);
        }

        [Fact]
        public void UploadsAnAllowedTypeIntoTheCurrentFolderAndRefusesOthers()
        {
            // Opening /sub first puts /sub in the hidden currentPath field, which PostBack sends,
            // so the upload lands there.
            Get("", "/sub");
            // The file is the three bytes PostBack attaches. A .txt name is allowed by the
            // session's upload types.
            web.PostBack(Url, new Dictionary<string, string> { ["saveBtn"] = "上传" }, "ftpFile", "up.txt");
            Assert.True(File.Exists(dir + "/sub/up.txt"));
            Assert.Contains("<label>up.txt</label>", web.Page);
            // An .exe name is refused with an alert, and nothing is written.
            web.PostBack(Url, new Dictionary<string, string> { ["saveBtn"] = "上传" }, "ftpFile", "up.exe");
            Assert.Contains("alert('不支持上传此类文件')", web.Page);
            Assert.False(File.Exists(dir + "/sub/up.exe"));
        }
    }
}
