/*
 * Runs a server-side file browser for the editor. Page_Load first checks a session flag. It then
 * applies query-string commands that create, rename or delete a folder or file, and renders the
 * current folder as HTML tiles into SystemList. Every physical path goes through the MapPath
 * override, which refuses anything that resolves outside the site root. GetFileListView fills the
 * filePath text box and the backPath and currentPath hidden fields. The upload handler later reads
 * currentPath to place the file and filePath to redraw the list. The fileshowico cookie switches
 * file tiles between type icons and image thumbnails.
 */
using System;
using System.Web;

public class WQeditor_WQeditorInsertServer : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.WebControls.TextBox filePath;
    protected System.Web.UI.WebControls.FileUpload ftpFile;
    protected System.Web.UI.WebControls.HiddenField backPath;
    protected System.Web.UI.WebControls.HiddenField currentPath;
    protected System.Web.UI.WebControls.Button saveBtn;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    new protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile) System.Web.HttpContext.Current.Profile; }
    }

    new protected HttpApplication ApplicationInstance
    {
        get { return System.Web.HttpContext.Current.ApplicationInstance; }
    }

    /// <summary>
    /// MapPath kept inside the site: a path that climbs above its root is refused
    /// </summary>
    new protected string MapPath(string virtualPath)
    {
        // The root is normalised to exactly one trailing separator, for example "C:\site\",
        // whether or not MapPath returned one.
        string root = base.MapPath("~/").TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
        string path = base.MapPath(virtualPath);
        // A separator is appended to the full path so the root itself passes ("C:\site" plus "\").
        // A sibling such as "C:\sitex\a" fails, because it does not begin with "C:\site\".
        // GetFullPath resolves ".." segments first, so a path is judged by the place it lands.
        if (!(System.IO.Path.GetFullPath(path) + System.IO.Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
            throw new HttpException("Path outside the site");
        return path;
    }
    /// <summary>
    /// Holds the HTML of folder tiles followed by file tiles, built by GetFileListView. It stays
    /// empty on a postback unless ftpBtn_Click redraws the list.
    /// </summary>
    public string SystemList = "";
    public string action = "";
    /// <summary>
    /// Markup for the view-toggle link. It is swapped for the list-view variant when the
    /// fileshowico cookie is "image".
    /// </summary>
    public string ImageExtBtn = "<a href=\"JavaScript:ImageExt('image')\"><img src=\"image/server/list.gif\" alt=\"缩略图\" /></a>";
    public string[] wqstylecolors;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        Response.Clear();
        Response.Cache.SetNoStore();
        // Response.End stops the request here, so no file command runs unless the session value is
        // exactly "IsOK".
        if (Session["IsInsertFile"] == null)
        {
            Response.End();
        }
        else if (Session["IsInsertFile"].ToString() != "IsOK")
        {
            Response.End();
        }
        int styleSkins = 0;
        if (Request.Cookies["WQeditorStyle"] != null)
        {
            try
            {
                // A cookie value that does not parse as Int16 is swallowed, which leaves
                // styleSkins at 0.
                styleSkins = System.Convert.ToInt16(Request.Cookies["WQeditorStyle"].Value.ToString());
            }
            catch { }
        }
        this.wqstylecolors = WQeditor.WQTextBox.getColors((WQeditor.WQeditorStyleSkins)styleSkins).Split(',');
        
        // The wurl value is appended after "~", so "/upload" becomes "~/upload". Without wurl, the
        // listing and the new-folder path start at the site root.
        string wPath ="~/";
        if (Request.QueryString["wurl"] != null)
            wPath = "~" + Request.QueryString["wurl"].ToString();

        if (Request.QueryString["action"] != null)
            action = Request.QueryString["action"].ToString();
        if (Request.QueryString["fileshowico"] != null)
        {
            string showico = Request.QueryString["fileshowico"].ToString();
            if (Request.Cookies["fileshowico"] != null)
            {
                HttpCookie nccookie = Request.Cookies["fileshowico"];
                nccookie.Value = showico;
                // Re-sending the existing cookie with the new value makes the browser keep the
                // chosen view for later requests.
                Response.AppendCookie(nccookie);
            }
            else
            {
                HttpCookie nccookie = new HttpCookie("fileshowico");
                nccookie.Value = showico;
                Response.AppendCookie(nccookie);
                // Adding the new cookie to Request.Cookies as well lets the check below and the
                // tile loop in GetFileListView see the choice in this same request.
                Request.Cookies.Add(nccookie);
            }
        }
        if (Request.Cookies["fileshowico"] != null)
        {
            string icotype = Request.Cookies["fileshowico"].Value.ToString();
            if (icotype == "image")
                ImageExtBtn = "<a href=\"JavaScript:ImageExt('pic')\"><img src=\"image/server/imglist.gif\" alt=\"文件列表\" /></a>";
        }

        string dirname = "";
        if (Request.QueryString["dirname"] != null)
            dirname = Request.QueryString["dirname"].ToString();
        
        // With wPath "~/upload" and dirname "pics", this gives "~/upload/pics". Only the "add"
        // command uses it.
        string newPath = wPath ;
        if ((wPath.Length > 1))
            newPath += "/";
        newPath += dirname;
        switch (action)
        { 
            case "add":
                if (System.IO.Directory.Exists(MapPath(newPath)))
                {
                    System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                    cs.RegisterStartupScript(this.GetType(), "direrror", "alert('这个文件夹已存在')", true);
                }
                else
                {
                    System.IO.Directory.CreateDirectory(MapPath(newPath));
                }
                break;
            case "ren":
                string rdirname="";
                if (Request.QueryString["cdirname"] != null)
                    rdirname = "~" + Request.QueryString["cdirname"].ToString();
                // For cdirname "/upload/a.jpg" and dirname "b.jpg", the last segment "a.jpg" is
                // cut off, so rnewPath becomes "~/upload/b.jpg". A trailing "/" leaves the last
                // segment empty, and rnewPath stays "".
                string[] cdirarr = rdirname.Split('/');
                string rnewPath = "";
                if (cdirarr.Length > 0)
                    if (cdirarr[cdirarr.Length - 1] != "")
                        rnewPath = rdirname.Substring(0, rdirname.Length - cdirarr[cdirarr.Length - 1].Length) + dirname;

                // The old path is tried as a directory first, then as a file. If it is neither,
                // the command does nothing.
                System.IO.DirectoryInfo renolddir = new System.IO.DirectoryInfo(MapPath(rdirname));
                if (renolddir.Exists)
                {
                    // An existing target is reported by an alert rather than overwritten.
                    if (System.IO.Directory.Exists(MapPath(rnewPath)))
                    {
                        System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                        cs.RegisterStartupScript(this.GetType(), "rendirerror", "alert('该文件夹已存在')", true);
                    }
                    else
                    {
                        renolddir.MoveTo(MapPath(rnewPath));
                    }
                }
                else
                {
                    System.IO.FileInfo foldFileName = new System.IO.FileInfo(MapPath(rdirname));
                    if (foldFileName.Exists)
                    {
                        if (System.IO.File.Exists(MapPath(rnewPath)))
                        {
                            System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                            cs.RegisterStartupScript(this.GetType(), "renfileerror", "alert('该文件已存在')", true);
                        }
                        else
                        {
                            foldFileName.MoveTo(MapPath(rnewPath));
                        }
                    }
                }
                break;

            case "delete":
                string ddirname="";
                if (Request.QueryString["ddirname"] != null)
                    ddirname = "~" + Request.QueryString["ddirname"].ToString();
                // The same path is checked as a directory first, then as a file.
                System.IO.DirectoryInfo olddir = new System.IO.DirectoryInfo(MapPath(ddirname));
                if (olddir.Exists)
                {
                    try
                    {
                        // The true argument deletes the folder together with everything inside it.
                        // Any failure becomes a client alert instead of an error page.
                        olddir.Delete(true);
                    }
                    catch
                    {
                        System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                        cs.RegisterStartupScript(this.GetType(), "deldirerror", "alert('删除文件夹失败')", true);
                    }
                }
                else
                {
                    System.IO.FileInfo foldFileName = new System.IO.FileInfo(MapPath(ddirname));
                    if (foldFileName.Exists)
                    {
                        try
                        {
                            foldFileName.Delete();
                        }
                        catch
                        {
                            System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                            cs.RegisterStartupScript(this.GetType(), "delfileerror", "alert('删除文件失败')", true);
                        }
                    }
                }
                break;
        }
        // A first request renders the listing here. On a postback, ftpBtn_Click redraws it from
        // filePath.
        if (!IsPostBack)
            GetFileListView(wPath);
    }

    private string GetFileIco(string FileExtension)
    {
        // Any extension not listed below, including none, falls back to this icon. Matching
        // ignores case through ToLower.
        string ico = "filecs.gif";
        switch (FileExtension.ToLower())
        { 
            case ".jpg":
            case ".jpeg":
                ico = "imagejpg.gif";
                break;
            case ".gif":
                ico = "imagegif.gif";
                break;
            case ".png":
                ico = "image.gif";
                break;
            case ".bmp":
                ico = "mspaint.gif";
                break;
            case ".aspx":
            case ".ashx":
                ico = "imageaspx.gif";
                break;
            case ".dll":
                ico = "imagedll.gif";
                break;
            case ".rar":
            case ".zip":
            case ".7zip":
                ico = "winrar.gif";
                break;
            case ".wmv":
            case ".wma":
            case ".mp3":
                ico = "wmplayer.gif";
                break;
            case ".html":
            case ".htm":
            case ".shtml":
                ico = "IExplore.gif";
                break;
            case ".js":
            case ".vbs":
            case ".php":
            case ".jsp":
            case ".asp":
            case ".css":
                ico = "imagejs.gif";
                break;
            case ".swf":
                ico = "imageswf.gif";
                break;
            case ".xls":
            case ".xlsx":
            case ".xln":
                ico = "xls.gif";
                break;
            case ".doc":
            case ".docx":
                ico = "doc.gif";
                break;
            case ".db":
            case ".mdb":
            case ".mdbx":
                ico = "mdb.gif";
                break;
            case ".xml":
            case ".xaml":
            case ".config":
                ico = "msxml.gif";
                break;
            case ".txt":
                ico = "notepad.gif";
                break;
            case ".ppt":
            case ".pptx":
                ico = "ppt.gif";
                break;

            case ".cs":
                ico = "imagecs.gif";
                break;
        }
        return ico;
    }
    private string GetImageUrl(System.IO.FileInfo xf)
    {
        string Iext = xf.Extension.ToLower();
        string ImgUrl = "";
        // Only these five raster extensions yield a URL. Any other extension returns "", so the
        // caller keeps the type icon.
        if (Iext == ".gif" || Iext == ".png" || Iext == ".bmp" || Iext == ".jpg" || Iext == ".jpeg")
            ImgUrl = GetAbsUrl(xf.FullName.ToString());
        return ImgUrl;
    }

    private string GetAbsUrl(string path)
    {
        string strs = "";
        string maps = MapPath("~/");
        strs = path.Replace(maps, "");
        strs = "../" + strs.Replace("\\", "/");
        return strs;
    }
    private string GetRawUrl(string url)
    { 
        string ApplicationPath = Request.ApplicationPath.ToString();
        string strs = url.Replace(MapPath(ApplicationPath).TrimEnd('/', '\\'), "").Replace("\\" ,"/");
        if (strs == "")
            strs = "/";
        return strs;
    }
    protected void ftpBtn_Click(object sender, System.EventArgs e)
    {
        if (ftpFile.HasFile)
        {
            if (IsFtpFile(ftpFile.FileName))
            {
                // The target folder comes from currentPath, which the last GetFileListView render
                // set. The file name is the one the client sent.
                string rfilePath = MapPath("~/" + currentPath.Value) + "/" + ftpFile.FileName.ToString();
                ftpFile.SaveAs(rfilePath);
            }
            else
            {
                System.Web.UI.ClientScriptManager cs = Page.ClientScript;
                cs.RegisterStartupScript(this.GetType(), "ftperror", "alert('不支持上传此类文件')", true);
            }
        }
        // filePath holds the listed URL without its "~", so prefixing "~/" rebuilds a virtual path
        // for the redraw.
        GetFileListView("~/" + filePath.Text);
    }

    private bool IsFtpFile(string FileName)
    {
        // With no session list, only the four image types are allowed. A list of exactly ".*"
        // allows every name. Otherwise a name must end with one of the "|"-separated entries,
        // ignoring case, so "photo.JPG" passes the default list.
        bool isAllowed = true;
        string extStr = ".jpg|.png|.bmp|.gif";
        if (Session["WQeditorFileExt"] != null)
            extStr = Session["WQeditorFileExt"].ToString();

        if (extStr != ".*")
        {
            isAllowed = false;
            string[] exts = extStr.Split('|');
            foreach (string ext in exts)
            {
                if (FileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    isAllowed = true;
                    break;
                }
            }
        }
        return isAllowed;
    }

    private void GetFileListView(string Url)
    {
        // The text box shows the path without "~", so "~/upload" is shown as "/upload".
        if (Url.IndexOf("~") == 0)
            this.filePath.Text = Url.Remove(0, 1);
        else
            this.filePath.Text = Url;
        string DirPath= MapPath(Url);
        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(DirPath);
        // For the site root, Parent lies outside the site, and GetRawUrl could not strip it. That
        // is why both fields are forced to "/" just below.
        backPath.Value = GetRawUrl(dir.Parent.FullName.ToString());
        currentPath.Value = GetRawUrl(dir.FullName.ToString());
        if (Url == "~/")
        {
            backPath.Value = "/";
            currentPath.Value = "/";
        }
        System.IO.DirectoryInfo[] dirs = dir.GetDirectories();
        System.IO.FileInfo[] files = dir.GetFiles();
        string resultstr = "";
        // Folders are emitted before files. Double-clicking a folder opens it, double-clicking a
        // file inserts it, and a single click selects either one.
        foreach (System.IO.DirectoryInfo dirfile in dirs)
        {
            resultstr += "<div ondblclick=\"openDir('" + JsArg(GetRawUrl(dirfile.FullName)) + "')\" onclick=\"selectDir('" + JsArg(GetRawUrl(dirfile.FullName.ToString())) + "',this)\"><img src=\"image/server/Folder.gif\" alt=\"" + HttpUtility.HtmlAttributeEncode(dirfile.FullName.ToString()) + "\" /><br /><label>" + HttpUtility.HtmlEncode(dirfile.Name.ToString()) + "</label></div>";
        }
        string resultstr2 = "";
        foreach (System.IO.FileInfo file in files)
        {
            string ShowImg = "image/server/" + GetFileIco(file.Extension);
            if (Request.Cookies["fileshowico"] != null)
                if (Request.Cookies["fileshowico"].Value.ToString() == "image")
                {
                    string ImgUrl = GetImageUrl(file);
                    if (ImgUrl != "")
                        ShowImg = ImgUrl;
                    
                }
            // The inserted URL is application-rooted through WQeditorStatic.GetAbsUrl. Thumbnails
            // instead use the "../" form from GetImageUrl.
            resultstr2 += "<div ondblclick=\"SelectInsertFile('" + JsArg(WQeditorStatic.GetAbsUrl(file.FullName)) + "','" + JsArg(file.Extension) + "')\"";
            resultstr2 += " onclick=\"selectDir('" + JsArg(GetRawUrl(file.FullName.ToString())) + "',this)\"><img src=\"" + HttpUtility.HtmlAttributeEncode(ShowImg);
            resultstr2 +="\" alt=\"" + HttpUtility.HtmlAttributeEncode(file.FullName.ToString()) + "\" /><br /><label>" + HttpUtility.HtmlEncode(file.Name.ToString()) + "</label></div>";
        }
        this.SystemList = resultstr + resultstr2;
    }

    /// <summary>
    /// A value for a quoted script argument inside an HTML attribute
    /// </summary>
    private static string JsArg(string value)
    {
        // The value is script-encoded first, so quotes and backslashes survive inside the
        // single-quoted argument. It is then attribute-encoded, because the browser decodes the
        // double-quoted attribute before running the script.
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
    }
}

public static class WQeditorStatic
{
    /// <summary>
    /// Builds a URL rooted at the application path from a physical path under the site.
    /// </summary>
    public static string GetAbsUrl(string url)
    {
        string ApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath.ToString();
        string strs = url.Replace(System.Web.HttpContext.Current.Server.MapPath(ApplicationPath).TrimEnd('/', '\\'), "").Replace("\\", "/");
        if (strs == "")
            strs = "/";
        if ((ApplicationPath.Length > 1))
            strs = ApplicationPath + strs;

        return strs;
    }
}
