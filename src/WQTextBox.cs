/*
 * Renders a server-side rich-text editor control. Render builds one string from three parts,
 * writes it to the response, and then renders any child controls. The three parts are inline CSS
 * coloured from a seven-entry palette, a block of global JavaScript helpers, and the editor
 * markup: a toolbar, a hidden textarea and an editable iframe. The edited HTML travels through the
 * textarea: Render writes Text into it HTML-encoded, the startup script copies it into the iframe
 * body, and each iframe blur copies the body HTML back, so the form posts it under the control's
 * UniqueID. LoadPostData then stores the posted value in Text, which is kept in ViewState.
 * ReadWeb, ReadFile and SaveFile move Text to or from a URL or a file, and the UploadFileExtension
 * and WQeditorStyle setters copy their values into response cookies (and, for extensions, session
 * state).
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;
namespace WQeditor
{
	/// <summary>
	/// ValidationProperty("Text") lets page validators read the editor's HTML through the Text
	/// property, and ToolboxData supplies the tag a designer drops onto the page.
	/// </summary>
	[ToolboxData("<{0}:WQTextBox runat=\"server\"></{0}:WQTextBox>"), ValidationProperty("Text")
		, Description("WQedtior 可视化在线编辑器")
	]
	public class WQTextBox:Control,INamingContainer,IPostBackDataHandler,IPostBackEventHandler
	{
        /// <summary>
        /// 输出文本
        /// </summary>
        private string outputText;
        /// <summary>
        /// These are the starting values before the setters clamp anything. Render uses width for
        /// the outer container's inline width and height for the edit box's inline height. Those
        /// inline styles override the fixed 500px and 240px written in the generated CSS.
        /// </summary>
        private int width = 500, height = 240;
        /// <summary>
        /// Prefix put in front of every image and popup-page URL that Render emits, so it is
        /// expected to end with a slash, for example "/" or "/app/".
        /// </summary>
        private string AbsPath = "/";
        /// <summary>
        /// Skin whose numeric value getColors uses as an index into its palette table. The
        /// constructor sets it and only the WQeditorStyle setter changes it.
        /// </summary>
        private WQeditorStyleSkins _style;
        /// <summary>
        /// 上传文件的后缀名
        /// </summary>
        private string upfileext = ".jpg|.png|.bmp|.gif";

        /// <summary>
        /// 编辑器装载时
        /// </summary>
        public WQTextBox()
        {
            // When there is no HTTP context, or in design mode, the else branch below falls back
            // to a relative prefix instead of reading the request.
            if (!this.DesignMode && HttpContext.Current != null)
            {
                // ApplicationPath is "/" for a site-root application and "/name" for a virtual
                // directory.
                this.AbsPath = HttpContext.Current.Request.ApplicationPath.ToString();
                // Only a virtual-directory path gets a trailing slash added: "/app" becomes
                // "/app/", while "/" is longer than one character never and stays as it is.
                if (this.AbsPath.Length > 1)
                {
                    this.AbsPath = this.AbsPath + "/";
                }
                // The IsInsertFile cookie is appended only when the request does not already carry
                // one, but the session flag below is set again on every construction.
                if (HttpContext.Current.Request.Cookies["IsInsertFile"] == null)
                {
                    HttpCookie cookie = new HttpCookie("IsInsertFile");
                    cookie.Value = "IsOK";
                    HttpContext.Current.Response.AppendCookie(cookie);
                }
                HttpContext.Current.Session["IsInsertFile"] = "IsOK";
            }
            else
            {
                // A relative prefix, so the image and page URLs resolve from one folder above the
                // current page.
                AbsPath = "../";
            }
            // Every instance starts on the default skin until WQeditorStyle is assigned.
            _style = WQeditorStyleSkins.Defult;
        }
        /// <summary>
        /// 文本
        /// </summary>
        private string _text = "";
        /// <summary>
        /// 获取或设置内容
        /// </summary>
        [Category("基本设置"), Description("获取或设置控件的HMTL内容")]
        public string Text
        {
            // Outside design mode the getter reloads _text from ViewState on every read, so
            // ViewState is the real store and the field only caches it.
            get
            {
                if (!this.DesignMode)
                {
                    _text = (string)ViewState["WQeditorText"];
                }
                // A missing or null ViewState entry reads back as an empty string, so callers
                // never receive null.
                return _text == null ? String.Empty : _text;
            }
            // A value set before ViewState tracking starts may not survive a postback. Null is
            // stored as given and reads back as "".
            set
            {
                _text = value;
                if (!this.DesignMode)
                {
                    ViewState["WQeditorText"] = _text;
                }
            }
        }
        /// <summary>
        /// 获取或设置编辑器的高度
        /// </summary>
        [Category("WQeditor基本设置"), Description("获取或设置控件的高度")]
        public int Height
        {
            // Always returns a value already clamped by the setter, or the starting 240.
            get { return this.height; }
            set
            {
                // Starts from the current height, then clamps the requested value to the range
                // 100–1200.
                int _newHeight = this.height;
                try
                {
                    _newHeight = value;
                    // Worked examples: 1500 becomes 1200, 50 becomes 100, and 300 is kept
                    // unchanged.
                    if (_newHeight > 1200)
                    {
                        _newHeight = 1200;
                    }
                    if (_newHeight < 100)
                    {
                        _newHeight = 100;
                    }
                    this.height = _newHeight;
                }
                catch { }
            }
        }
        /// <summary>
        /// 获取或设置编辑器的宽度
        /// </summary>
        [Category("WQeditor基本设置"), Description("获取或设置控件的宽度")]
        public int Width
        {
            // Always returns a value already clamped by the setter, or the starting 500.
            get { return this.width; }
            set
            {
                // Starts from the current width, then clamps the requested value to the range
                // 500–1400.
                int _newWidth = this.width;
                try
                {
                    _newWidth = value;
                    // Worked examples: 2000 becomes 1400, 300 becomes 500, and 800 is kept
                    // unchanged.
                    if (_newWidth > 1400)
                    {
                        _newWidth = 1400;
                    }
                    if (_newWidth < 500)
                    {
                        _newWidth = 500;
                    }
                    this.width = _newWidth;
                }
                catch { }
            }
        }
        /// <summary>
        /// 读取网页内容
        /// </summary>
        /// <param name="url">HTML网址</param>
        /// <returns>True成功/False失败</returns>
        public bool ReadWeb(string url)
        {
            // Stays false in design mode and whenever creating, sending or reading the request
            // throws, because the catch below swallows every exception.
            bool success = false;
            if (!this.DesignMode)
            {
                try
                {
                    //请求URL
                    WebRequest request = WebRequest.Create(url);
                    // The request sends the credentials of the process or impersonated user that
                    // is running the page.
                    request.Credentials = CredentialCache.DefaultCredentials;
                    //获取URL的响应信息处
                    using (WebResponse response = request.GetResponse())
                    {
                        //返回数据流
                        Stream responseStream = response.GetResponseStream();
                        // Decodes the response with Encoding.Default, which on .NET Framework is
                        // the system ANSI code page, whatever charset the response declares.
                        StreamReader reader = new StreamReader(responseStream, Encoding.Default);
                        // Assigning through Text also stores the fetched page in ViewState, so it
                        // is round-tripped in the rendered page's view state.
                        this.Text = reader.ReadToEnd();
                        success = true;
                    }
                }
                catch { }
            }
            // Returns true only after the whole response body has been read into Text.
            return success;
        }
        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public bool ReadFile(string path)
        {
            // Returns false in design mode or when the file does not exist. Errors while opening
            // or reading the file are not caught and reach the caller.
            bool success = false;
            if (!this.DesignMode)
            {
                if (System.IO.File.Exists(path))
                {
                    // Reads with the system ANSI code page (Encoding.Default), like ReadWeb.
                    using (StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default))
                    {
                        // The whole file becomes Text and is therefore also stored in ViewState.
                        this.Text = sr.ReadToEnd();
                        success = true;
                    }
                }
            }
            // Returns true only when the file existed and was read completely.
            return success;
        }
        /// <summary>
        /// 获取或设置上传文件类型
        /// </summary>
        [Category("WQeditor基本设置"), Description("获取或设置允许上传文件的类型(.jpg|.png|.gif|.bmp)")]
        public string UploadFileExtension
        {
            // Returns the pipe-separated extension list, for example ".jpg|.png|.bmp|.gif" by
            // default, in lower case when it was set through this property.
            get
            {
                return this.upfileext;
            }
            set
            {
                // In design mode the assignment is ignored completely.
                if (!this.DesignMode)
                {
                    try
                    {
                        // Only an empty string keeps the previous list. A null value reaches
                        // ToLower and throws inside the try, so nothing after it is written.
                        if (value != string.Empty || value != "")
                        {
                            // The list is stored in lower case, so ".JPG|.Png" becomes
                            // ".jpg|.png".
                            this.upfileext = value.ToLower();
                        }
                        // If the request carried an old cookie, an expired copy is appended to the
                        // response before the new value.
                        if (HttpContext.Current.Request.Cookies["WQeditorFileExt"] != null)
                        {
                            HttpCookie CookieOld = HttpContext.Current.Request.Cookies["WQeditorFileExt"];
                            CookieOld.Expires = DateTime.Now.AddDays(-1.0);
                            HttpContext.Current.Response.AppendCookie(CookieOld);
                        }
                        // Writes the current list into both a cookie and session state under the
                        // same name. If there is no HttpContext, the exception is swallowed by the
                        // catch below.
                        HttpCookie CookieNew = new HttpCookie("WQeditorFileExt");
                        CookieNew.Value = this.upfileext;
                        HttpContext.Current.Response.AppendCookie(CookieNew);
                        HttpContext.Current.Session["WQeditorFileExt"] = this.upfileext;
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="path">保存路径</param>
        /// <param name="IsDelete">保存文件属性(True新增/False修改)</param>
        /// <returns></returns>
        public bool SaveFile(string path, bool IsDelete)
        {
            // Stays false in design mode, and also when the file exists but IsDelete is false,
            // because nothing is written in that case.
            bool success = false;
            if (!this.DesignMode)
            {
                if (System.IO.File.Exists(path))
                {
                    // An existing file is replaced only when IsDelete is true: it is deleted and
                    // then created again with the current Text.
                    if (IsDelete)
                    {
                        System.IO.File.Delete(path);
                        using (System.IO.StreamWriter sw = System.IO.File.CreateText(path))
                        {
                            // Write adds no line break, unlike the new-file branch below, which
                            // ends the text with a newline.
                            sw.Write(this.Text);
                            sw.Close();
                            success = true;
                        }
                    }
                }
                else
                {
                    // A file that does not exist yet is always created. File.CreateText writes
                    // UTF-8 without a byte-order mark.
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(path))
                    {
                        sw.WriteLine(this.Text);
                        sw.Close();
                        success = true;
                    }
                }
            }
            // Errors from deleting, creating or writing the file are not caught and reach the
            // caller.
            return success;
        }
        /// <summary>
        /// Backing delegate for ServerOpen. It is combined and removed by the explicit add and
        /// remove accessors below.
        /// </summary>
        private EventHandler ServerOpenHandler;
        /// <summary>
        /// 打开
        /// </summary>
        public event EventHandler ServerOpen
        {
            add
            {
                ServerOpenHandler += value;
            }
            remove
            {
                ServerOpenHandler -= value;
            }
        }
        protected virtual void OnServerOpen(System.EventArgs e)
        {
            // Raises the event with this control as the sender. It does nothing when there are no
            // subscribers.
            if (ServerOpenHandler != null) ServerOpenHandler(this, e);
        }
        #region 回发WQeditor编辑器的相关方法

        /// <summary>
        /// 后台回发事件
        /// </summary>
        /// <param name="eventArgument">事件</param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // Every postback event aimed at this control raises ServerOpen; the eventArgument
            // value is not looked at.
            this.OnServerOpen(new System.EventArgs());
        }
        /// <summary>
        /// 后台回发数据处理
        /// </summary>
        /// <param name="postDataKey">数据键</param>
        /// <param name="postCollection">集合</param>
        /// <returns>True成功/False失败</returns>
        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The current value read through Text is never null, because the getter turns a
            // missing value into "".
            String PresentValue = Text;
            // The hidden textarea is named with UniqueID, so the HTML that the blur handler copied
            // into it arrives under this key.
            String PostedValue = postCollection[postDataKey];
            // Returns true when the posted value differs from the current one. For example,
            // current "" and posted "<p>a</p>" updates Text and returns true. A missing key gives
            // null, which stores null and reads back as "".
            if (!((PresentValue != null) && PresentValue.Equals(PostedValue)))
            {
                Text = PostedValue;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 状态改变
        /// </summary>
        public virtual void RaisePostDataChangedEvent()
        {

        }
        #endregion

        /// <summary>
        /// 获取或设置编辑器风格样式
        /// </summary>
        [Category("WQeditor基本设置"), Description("设置WQeditor编辑器的风格样式")]
        public WQeditorStyleSkins WQeditorStyle
        {
            set
            {
                // In design mode the skin is neither stored nor written to a cookie.
                if (!this.DesignMode)
                {
                    // The cookie carries the enum's numeric value as text, not its name.
                    string styleValue = Convert.ToInt16(value).ToString();
                    HttpCookie style = new HttpCookie("WQeditorStyle");
                    if (style == null)
                    {
                        style.Value = styleValue;
                        HttpContext.Current.Response.AppendCookie(style);
                    }
                    else
                    {
                        // Appends an already-expired WQeditorStyle cookie, then a fresh cookie
                        // with the same name holding the new number.
                        style.Expires = DateTime.Now.AddDays(-1.0);
                        HttpContext.Current.Response.AppendCookie(style);
                        HttpCookie StyleCookie = new HttpCookie("WQeditorStyle");
                        StyleCookie.Value = styleValue;
                        HttpContext.Current.Response.AppendCookie(StyleCookie);
                    }
                    // Render reads this field, so the skin has to be set before the control
                    // renders for it to take effect.
                    this._style = value;
                }
            }
        }
        /// <summary>
        /// Returns seven comma-separated colours for a skin, picked by the enum's numeric value
        /// from the table ordered default, yellow, green, red, gray, purple, pink. A value outside
        /// 0–6 throws IndexOutOfRangeException.
        /// </summary>
        public static string getColors(WQeditorStyleSkins style)
        {
            string _colors_default = "#acc2dd,#3570bf,#e9eff7,#c9d7e9,#f6f8fb,#f4f7fb,#f0f0f0";
            string _colors_yellow = "#ffddbc,#fa7d05,#fff7ee,#ffe9d4,#fbf9f6,#fffbf6,#fffefd";
            string _colors_green = "#acddc2,#35bf76,#e9f7f0,#c9e9d8,#f5fbf8,#fafcfb,#fefefb";
            string _colors_red = "#f98f80,#ec1f00,#ffdfdb,#fcb2a9,#fcf7f6,#fff0ed,#fefdfd";
            string _colors_gray = "#bcbcbc,#767676,#ededed,#d2d2d2,#fbfbfb,#f6f6f6,#fbfafa";
            string _colors_purple = "#d4acdd,#a835bf,#f5e9f7,#e3c9e9,#fbf8fb,#faf4fb,#fefefe";
            string _colors_pink = "#f8c2dd,#c66294,#ffeff7,#ffd7e9,#fdfbfc,#fff7fb,#fdfafc";
            string[] _skinColors = new string[] { _colors_default, _colors_yellow, _colors_green, _colors_red, _colors_gray, _colors_purple, _colors_pink };
            return _skinColors[Convert.ToInt16(style)];
        }
        /// <summary>
        /// UI控件渲染
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Splits the palette into colors[0]..colors[6]. In the CSS below, [0] is the popup
            // border, [1] the hover and accent colour, [2] the container background, [3] most
            // borders, [4] the select-box hover, [5] the lower separator line and [6] the swatch
            // border.
            string[] colors = WQTextBox.getColors(this._style).Split(',');
            string styleSheet = "<style type=\"text/css\" rel=\"stylesheet\">";
            styleSheet += "del.WQeditor_del{width:0px;height:0px;line-height:0px;font-size:0px;display:block;clear:both;}";
            styleSheet += ".WQeditor_tipop{position:absolute;background-color:#FFFFFF;border:solid 1px " + colors[0].ToString() + ";width:auto;height:auto;top:12px;left:12px;padding:1px;display:none;}";
            styleSheet += ".WQeditor_tipop a{font-size:12px;display:block;text-decoration:none;padding:4px 24px 4px 12px;color:#2e2e2e;text-align:left;}";
            styleSheet += ".WQeditor_tipop a:hover{color:#FFFFFF;background-color:" + colors[1].ToString() + ";}";
            styleSheet += ".WQeditor{font-family:\"Tahoma\",\"Arial\",\"Verdana\";display:block;background-color:" + colors[2].ToString() + ";border:solid 1px " + colors[3].ToString() + ";width:500px;height:auto;padding:4px;text-align:left;font-size:12px;}";
            styleSheet += ".WQeditor_Bar a:link,.WQeditor_Bar a:visited{display:block;text-decoration:none;float:left;padding:4px;margin:2px;font-size:12px;}.WQeditor_Bar a:hover,.WQeditor_Bar a:active{padding:3px;border:solid 1px " + colors[3].ToString() + ";background-color:#FFFFFF;font-size:12px;}";
            styleSheet += ".WQeditor_Bar a.selectBox,a.selectBox:visited{padding:0px;color:#000000;display:block;float:left;border:solid 1px " + colors[3].ToString() + ";background-color:#FFFFFF;text-indent:6px;font-size:12px;}";
            styleSheet += ".WQeditor_Bar a.selectBox:hover{color:#000000;border:solid 1px " + colors[3].ToString() + ";background-color:" + colors[4].ToString() + ";text-indent:6px;padding:0px;font-size:12px;}";
            styleSheet += ".WQeditor_Bar img{border:0px;vertical-align:middle;width:16px;height:16px;}.WQeditor_Bar .selectBox img{border:solid 1px " + colors[3].ToString() + ";margin:1px 1px 1px 6px;background-color:" + colors[2].ToString() + ";}";
            styleSheet += ".WQeditor_Bar del{display:block;width:0px;height:0px;line-height:0px;font-size:0px;clear:both;}.WQeditor_Bar_xl{display:block;width:100%;height:0px;line-height:0px;font-size:0px;border-top:solid 1px " + colors[3].ToString() + ";border-bottom:solid 1px " + colors[5].ToString() + ";margin:3px 0px 3px 0px;}";
            styleSheet += ".WQeditor_Box{background-color:#FFFFFF;border:solid 1px " + colors[3].ToString() + ";padding:0px;width:auto;height:240px;margin:2px 2px 0px 2px;}";
            styleSheet += ".WQeditor_Box iframe{width:100%;height:100%;}.WQeditor_Bottom{height:26px;font-size:12px;}.WQeditor_Bottom label{display:block;float:left;text-decoration:none;background-color:#FFFFFF;color:" + colors[1].ToString() + ";padding:4px;margin:-1px -10px 0px 10px;border-top:solid 1px #FFFFFF;border-left:solid 1px " + colors[3].ToString() + ";border-bottom:solid 1px " + colors[3].ToString() + ";border-right:solid 1px " + colors[3].ToString() + ";font-size:12px;}";
            styleSheet += ".WQeditor_Bottom a:link,.WQeditor_Bottom a:hover,.WQeditor_Bottom a:active,.WQeditor_Bottom a:visited{display:block;float:left;text-decoration:none;color:" + colors[1].ToString() + ";padding:4px;margin:-1px -10px 0px 10px;font-size:12px;}.WQeditor_Bottom img{border:0px;padding:0px;margin:0px;vertical-align:middle;margin:0px 4px 0px 4px;}.WQeditor_Colors{width:154px;height:88px;padding:2px;}";
            styleSheet += ".WQeditor_Colors a{display:block;float:left;width:14px;height:14px;text-decoration:none;font-size:0px;line-height:0px;padding:1px;margin:2px;background-color:#FFFFFF;cursor:pointer;border:solid 1px " + colors[6].ToString() + ";}";
            styleSheet += ".WQeditor_Colors a span{display:block;width:100%;height:100%;padding:0px;margin:0px;border:0px;}.WQeditor_Colors a:hover{background-color:#FFFFFF;border:solid 1px " + colors[3].ToString() + ";}</style>";

            #region 脚本
            //JavaScript脚本函数 函数中文变量前面一定要加 WQeditor 和 WQ 字样,防止表冲突
            string scriptSheet = "<script language=\"javascript\" type=\"text/javascript\">";
            // $WQ is a shorthand for getElementById. The variables below are page-wide globals,
            // shared by every editor on the page.
            scriptSheet += "function $WQ(_obj){return document.getElementById(_obj);}";
            // WQedittipop holds the popup element once window.onload has created it. WQeditselect
            // holds the toolbar button that last opened a popup.
            scriptSheet += "var WQedittipop=false;";
            scriptSheet += "var WQeditselect=false;";
            scriptSheet += "var WQeditorHiddenObj=false;";
            // Detected once when the script loads. ShowMenu and the startup script below branch on
            // whether it contains "MSIE".
            scriptSheet += "var navVersion=getNavigatorType();";
            // Creates a single shared popup DIV and appends it to the body. Until onload has run,
            // WQedittipop is false and ShowMenu does nothing.
            scriptSheet += "window.onload=function(){WQedittipop=document.createElement(\"DIV\");WQedittipop.className=\"WQeditor_tipop\";document.body.appendChild(WQedittipop);}\n";
            // Any click on the outer page hides the popup.
            scriptSheet += "document.onclick=function(){WQeditorTipopClose();}\n";
            scriptSheet += "function WQeditorTipopClose(){if(WQedittipop){if(WQedittipop.style.display=='block'){WQedittipop.style.display=\"none\";}}}";
            // Checks the user agent in order: Firefox, Safari, Opera, MSIE 7.0, MSIE 6.0. Any
            // agent that matches none of these is reported as "MSIE 8.0".
            scriptSheet += "function getNavigatorType(){n_name=navigator.appName;n_version=parseFloat(navigator.appVersion);n_agent=navigator.userAgent;";
            scriptSheet += "if(n_agent.indexOf(\"Firefox\")!=-1)return \"Firefox\";if(n_agent.indexOf(\"Safari\")!=-1)return \"Safari\";";
            scriptSheet += "if(n_agent.indexOf(\"Opera\")!=-1)return \"Opera\";if(n_agent.indexOf(\"MSIE 7.0\")!=-1)return \"MSIE 7.0\";";
            scriptSheet += "if(n_agent.indexOf(\"MSIE 6.0\")!=-1)return \"MSIE 6.0\";return \"MSIE 8.0\";}";
            // Copies the inner HTML of a hidden template DIV into the shared popup and places the
            // popup just below the clicked button. In MSIE the position is computed with getNodeXY
            // and the body's margins are subtracted. Other browsers use offsetLeft and offsetTop
            // plus offsetHeight.
            scriptSheet += "function WQeditorShowMenu(WQ_editObj,WQ_editNd){" +
                "WQeditselect=WQ_editObj;if(WQedittipop){WQedittipop.innerHTML=WQ_editNd.innerHTML;if(navVersion.indexOf(\"MSIE\")==-1){" +
                "xLeft=WQ_editObj.offsetLeft;xTop=WQ_editObj.offsetTop+WQ_editObj.offsetHeight;}else{xLeft=getNodeXY(WQ_editObj,'left')-WQeditorGetMargin(document.body.currentStyle.marginLeft);" +
                "xTop=getNodeXY(WQ_editObj,'top')+WQ_editObj.offsetHeight-WQeditorGetMargin(document.body.currentStyle.marginTop);}WQedittipop.style.left=xLeft+\"px\";" +
                "WQedittipop.style.top=xTop-1+\"px\";WQedittipop.style.display=\"block\";}}";
            // Adds the element's own offset and margin, minus its border width, and then adds the
            // offset and margin of each offsetParent until BODY is reached. It relies on
            // currentStyle, which only MSIE provides, so ShowMenu calls it only on that path.
            scriptSheet += "function getNodeXY(WQ_editObj,WQ_editAbi){if(WQ_editAbi==\"top\"){WQ_edit_v=WQ_editObj.offsetTop+WQeditorGetMargin(WQ_editObj.currentStyle.marginTop)-WQeditorGetMargin(WQ_editObj.currentStyle.borderTopWidth);}" +
                "else{WQ_edit_v=WQ_editObj.offsetLeft+WQeditorGetMargin(WQ_editObj.currentStyle.marginLeft)-WQeditorGetMargin(WQ_editObj.currentStyle.borderLeftWidth);}WQ_editPobj=WQ_editObj;do{WQ_editPobj=WQ_editPobj.offsetParent;" +
                "if(WQ_editAbi==\"top\"){WQ_edit_v+=WQ_editPobj.offsetTop+WQeditorGetMargin(WQ_editPobj.currentStyle.marginTop);}else{WQ_edit_v+=WQ_editPobj.offsetLeft+WQeditorGetMargin(WQ_editPobj.currentStyle.marginLeft);}}while(WQ_editPobj.tagName!=\"BODY\");return WQ_edit_v;}";
            // WQeditorGetMargin counts only pixel values: "8px" gives 8, while "auto" or "1em"
            // give 0. WQeditorFormatText focuses the iframe window and runs execCommand on its
            // document. WQeditorColors uses backcolor when the remembered button is the background
            // button, otherwise forecolor. WQeditorFamilySelect also writes the chosen value into
            // the button's first child.
            scriptSheet += "function WQeditorGetMargin(objMarginValue){_marginNum=0;if(objMarginValue.indexOf('px')!=-1){_marginNum=parseInt(objMarginValue);}" +
                "return _marginNum;}function WQeditorFormatText(WQ_editObj,WQ_command,WQ_option){WQ_editObj.focus();" +
                "WQ_editObj.document.execCommand(WQ_command,'',WQ_option);}function WQeditorFamilySelect(WQ_command,WQ_option){WQ_editObj=WQeditorEdit;" +
                "WQeditorFormatText(WQ_editObj,WQ_command,WQ_option);WQeditselect.childNodes[0].innerHTML=WQ_option;}function WQeditorColors(WQ_option){" +
                "WQ_command=\"forecolor\";if(WQeditselect.id==\"WQeditor_Background_Color\"){WQ_command=\"backcolor\";}" +
                "WQeditorFormatText(WQeditorEdit,WQ_command,WQ_option);}" +
                "function getWQeditorCurrentParent(){if(WQeditselect!=false){" +
                "return WQ_editObj=WQeditselect.parentNode.parentNode.getElementsByTagName(\"DIV\")[2].getElementsByTagName(\"IFRAME\")[0].contentWindow;}}";
            scriptSheet += "function WQeditorCreateHyperLink(WQ_editObj){WQeditselect=WQ_editObj;WQ_CreateHyperLink=window.prompt(\"请输入超级链接\",\"http://\");" +
                "if(WQ_CreateHyperLink){WQ_HyperLinkReg=new RegExp(\"^(http://)?[a-zA-Z0-9-]+(\\\\.[a-zA-z0-9-]+)+/?$\");" +
                "if(!WQ_HyperLinkReg.test(WQ_CreateHyperLink)){alert(\"超级链接地址错误\");return;}else{WQ_editObj=WQeditorEdit;" +
                "WQeditorFormatText(WQ_editObj,'createlink',WQ_CreateHyperLink);}}}function WQeditorInsertImage(WQ_editObj){WQeditselect=WQ_editObj;" +
                "WQ_InsertImage=window.prompt(\"请输入图片地址\",\"http://\");if(WQ_InsertImage){WQ_ImageReg=new RegExp(\"^(http://)?[a-zA-Z0-9-]+(\\\\.[a-zA-z0-9-]+)+/?$\");" +
                "if(!WQ_ImageReg.test(WQ_InsertImage)){alert(\"图片地址错误\");return;}else{WQ_editObj=WQeditorEdit;WQeditorFormatText(WQ_editObj,'insertimage',WQ_InsertImage);}}}";
            // Inserts an HTML fragment at the caret of the active editor. In MSIE it pastes into
            // the selection range; elsewhere it replaces the first selection range with a parsed
            // fragment. WQeditorBlurEvent copies the iframe body's HTML back into the hidden
            // textarea that is posted. WQeditorModel switches between design and code mode, except
            // in Firefox, where it shows an alert instead.
            scriptSheet += "function WQeditorInsertHTML(WQ_HtmlContent){" +
                "WQ_editObj=WQeditorEdit;WQ_editObj.focus();if(getNavigatorType().indexOf('MSIE')!=-1){Temp_WQ_obj=WQ_editObj.document.selection.createRange();" +
                "Temp_WQ_obj.pasteHTML(WQ_HtmlContent);}else{Temp_WQ_obj=WQ_editObj.window.getSelection().getRangeAt(0);" +
                "Temp_WQ_Range=Temp_WQ_obj.createContextualFragment(WQ_HtmlContent);Temp_WQ_obj.deleteContents();Temp_WQ_obj.insertNode(Temp_WQ_Range);}WQeditorTipopClose();}" +
                "function WQeditorBlurEvent(WQ_ID){$WQ(WQ_ID).value=$WQ(\"WQeditorIframe\"+WQ_ID).contentWindow.document.body.innerHTML;}" +
                "function WQeditorModel(WQ_POST,WQ_Bar_ID){" +
                "if(getNavigatorType()!=\"Firefox\"){" +
                "WQ_Bar=$WQ(WQ_Bar_ID);WQeditor_ToolsBar=WQ_Bar.parentNode.getElementsByTagName(\"DIV\")[0];" +
                "WQ_editObj=WQ_Bar.parentNode.getElementsByTagName(\"DIV\")[2].getElementsByTagName(\"IFRAME\")[0].contentWindow;" +
                "WQ_model_t1=\"<img src=\\\"" + AbsPath + "WQeditor/Image/editor/heDesignModel.gif\\\" alt=\\\"设计模式\\\" />设计模式\";" +
                "WQ_model_t2=\"<img src=\\\"" + AbsPath + "WQeditor/Image/editor/heCodeModel.gif\\\" alt=\\\"代码模式\\\" />代码模式\";" +
                "WQ_model_b1=\"<a href=\\\"javascript:WQeditorModel('design','\"+WQ_Bar_ID+\"');\\\">\"+WQ_model_t1+\"</a>\";" +
                "WQ_model_b2=\"<a href=\\\"javascript:WQeditorModel('code','\"+WQ_Bar_ID+\"');\\\">\"+WQ_model_t2+\"</a>\";" +
                "WQ_model_l1=\"<label>\"+WQ_model_t1+\"</label>\";WQ_model_l2=\"<label>\"+WQ_model_t2+\"</label>\";" +
                "if(WQ_POST==\"design\"){" +
                "WQ_Bar.innerHTML=WQ_model_l1+WQ_model_b2;" +
                "WQeditor_Template_Content=WQ_editObj.document.body.innerText;" +
                "WQ_editObj.document.body.innerHTML=WQeditor_Template_Content;" +
                "WQeditor_ToolsBar.style.display=\"block\";}else if(WQ_POST==\"code\"){" +
                "WQ_Bar.innerHTML=WQ_model_b1+WQ_model_l2;" +
                "WQeditor_Template_Content=WQ_editObj.document.body.innerHTML;" +
                "WQ_editObj.document.body.innerText=WQeditor_Template_Content;" +
                "WQeditor_ToolsBar.style.display=\"none\";}}else{alert(\"不支持FireFox下的代码模式\");}}";
            // The script is emitted again for every editor instance, so each copy redefines the
            // same global functions and variables.
            scriptSheet += "</script>";
            #endregion

            // outputText is rebuilt from scratch on every render: the CSS first, then the script,
            // then the markup.
            this.outputText = styleSheet; this.outputText += scriptSheet;
            // A mousedown anywhere in this container points the global WQeditorEdit at this
            // instance's iframe window, so the shared toolbar functions act on the editor the user
            // last pressed.
            this.outputText += "<div class=\"WQeditor\" style=\"width:" + this.width.ToString() + "px\" onmousedown=\"WQeditorEdit=$WQ('WQeditorIframe" + this.ID + "').contentWindow;\">";
            this.outputText += "<div class=\"WQeditor_Bar\">";
            // Each plain toolbar button calls execCommand with a fixed command name through
            // WQeditorFormatText on the current WQeditorEdit.
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'cut')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heCut.gif\" alt=\"剪切\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'copy')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heCopy.gif\" alt=\"复制\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'paste')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/hePaste.gif\" alt=\"粘贴\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'undo')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heUndo.gif\" alt=\"取消\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'redo')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heRedo.gif\" alt=\"重做\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'RemoveFormat')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heRemoveFormat.gif\" alt=\"清除格式\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'SuperScript')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heSuperscript.gif\" alt=\"上标\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'SubScript')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heSubscript.gif\" alt=\"下标\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'InsertOrderedList')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heInsertOrderedList.gif\" alt=\"数字项目列表\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'InsertUnorderedList')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heInsertUnorderedList.gif\" alt=\"符号项目列表\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Indent')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heIndent.gif\" alt=\"左缩进\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Outdent')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heOutdent.gif\" alt=\"右缩进\" /></a>";
            // This button passes itself to WQeditorCreateHyperLink, which prompts for the address
            // and checks it before running createlink.
            this.outputText += "<a href=\"JavaScript:WQeditorCreateHyperLink($WQ('WQeditor_Insert_HyperLink'))\" id=\"WQeditor_Insert_HyperLink\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heUnlink.gif\" alt=\"插入超级链接\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Unlink')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heclearlink.gif\" alt=\"取消超级链接\" /></a>";
            // The foreground and background buttons open the same swatch template. ShowMenu
            // records which button was clicked in WQeditselect, and WQeditorColors reads that
            // button's id to choose the command.
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Face_Color'),$WQ('WQeditor_FaceColor'))\" id=\"WQeditor_Face_Color\"><img src=\"" + AbsPath + "WQeditor/Image/editor/hefacecolor.gif\" alt=\"前景色\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Background_Color'),$WQ('WQeditor_FaceColor'))\" id=\"WQeditor_Background_Color\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heBackcolor.gif\" alt=\"背景色\" /></a>";
            // The empty del element clears the floats, and the WQeditor_Bar_xl DIV draws the line
            // that separates the two toolbar rows.
            this.outputText += "<del></del>";
            this.outputText += "<div class=\"WQeditor_Bar_xl\">";
            this.outputText += "</div>";
            // Inserting an image prompts for an address, checks it with the same pattern as links,
            // and then runs insertimage.
            this.outputText += "<a href=\"JavaScript:WQeditorInsertImage($WQ('WQeditor_Insert_Image'))\" id=\"WQeditor_Insert_Image\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heInsertImageDialog.gif\" alt=\"插入图片\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Insert_Table'),$WQ('WQeditor_Table'))\" id=\"WQeditor_Insert_Table\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heInsertTable.gif\" alt=\"插入表格\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Insert_AdminFile'),$WQ('WQeditor_ServerFile'))\" id=\"WQeditor_Insert_AdminFile\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heServer.gif\" alt=\"服务器资源\" /></a>";
            // In the font button, the first span shows the current choice, because
            // WQeditorFamilySelect overwrites childNodes[0]. In the size button the first span
            // holds the number and the second keeps the fixed label.
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Font_Family'),$WQ('WQeditor_FontFamily_Menu'))\" class=\"selectBox\" id=\"WQeditor_Font_Family\"><span>Arial</span><img src=\"" + AbsPath + "WQeditor/Image/editor/heselect.gif\" alt=\"选择字体\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorShowMenu($WQ('WQeditor_Font_Size'),$WQ('WQeditor_FontSize_Menu'))\" class=\"selectBox\" id=\"WQeditor_Font_Size\"><span>1</span><span> - 号字</span><img src=\"" + AbsPath + "WQeditor/Image/editor/heselect.gif\" alt=\"字体大小\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Bold')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heBold.gif\" alt=\"加粗\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Italic')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heitalic.gif\" alt=\"倾斜\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'Underline')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heUnderline.gif\" alt=\"下划线\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'StrikeThrough')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heStrikethrough.gif\" alt=\"删除线\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'JustifyLeft')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heLeft.gif\" alt=\"左对齐\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'JustifyCenter')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heCenter.gif\" alt=\"居中对齐\" /></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFormatText(WQeditorEdit,'JustifyRight')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heRight.gif\" alt=\"右对齐\" /></a>";
            this.outputText += "<del class=\"del.WQeditor_del\"></del></div>";
            // The hidden textarea carries the content. Its name is UniqueID, matching the key
            // LoadPostData reads, and its id is ID, which the scripts look up. HtmlEncode makes
            // the textarea hold the HTML as literal text, so its value is the original markup.
            this.outputText += "<textarea name=\"" + this.UniqueID + "\" id=\"" + this.ID + "\" style=\"display:none;width:" + this.height.ToString() + "px;width:" + this.width.ToString() + "px;\">" + HttpUtility.HtmlEncode(this.Text) + "</textarea>";
            // The inline height overrides the 240px from the stylesheet and uses the clamped
            // height field.
            this.outputText += "<div class=\"WQeditor_Box\" style=\"height:" + this.height.ToString() + "px\">";
            // The src "javascript:" gives the iframe an empty document to edit. Its id,
            // "WQeditorIframe" followed by ID, is the name that onmousedown, the blur handler and
            // the startup script build.
            this.outputText += "<iframe src=\"javascript:\" frameborder=\"0\" scrolling=\"auto\" id=\"WQeditorIframe" + this.ID + "\" name=\"WQeditorIframe" + this.ID + "\"></iframe></div>";
            // WQeditorModel is given this bar's id. Inside the bar's parent container,
            // getElementsByTagName("DIV") returns [0] the toolbar, [1] its separator line and [2]
            // the edit box, which is why the script takes index 2 to reach the iframe.
            this.outputText += "<div class=\"WQeditor_Bottom\" id=\"WQeditor_Bottom_Bar" + this.ID + "\">";
            // The page starts in design mode: the active mode is shown as a label and the other
            // mode as a link that calls WQeditorModel.
            this.outputText += "<label><img src=\"" + AbsPath + "WQeditor/Image/editor/heDesignModel.gif\" alt=\"设计模式\" />设计模式</label>";
            this.outputText += "<a href=\"javascript:WQeditorModel('code','WQeditor_Bottom_Bar" + this.ID + "')\"><img src=\"" + AbsPath + "WQeditor/Image/editor/heCodeModel.gif\" alt=\"代码模式\" />代码模式</a>";
            this.outputText += "<del class=\"del.WQeditor_del\"></del></div>";
            // Hidden template DIVs. Their inner HTML is copied into the shared popup by ShowMenu,
            // so the links inside run from the popup, not from here.
            this.outputText += "<div id=\"WQeditor_FontFamily_Menu\" style=\"display:none\">";
            this.outputText += "<a href=\"JavaScript:WQeditorFamilySelect('fontname','Arial')\"><span style=\"font-family:'Arial'\">Arial</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','Tahoma')\"><span style=\"font-family:'Tahoma'\">Tahoma</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','Arial Block')\"><span style=\"font-family:'Arial Block'\">Arial Block</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','Verdana')\"><span style=\"font-family:'Verdana'\">Verdana</span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFamilySelect('fontname','黑体')\"><span style=\"font-family:'黑体'\">黑体</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','微软雅黑')\"><span style=\"font-family:'微软雅黑'\">微软雅黑</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','华文行楷')\"><span style=\"font-family:'华文行楷'\">华文行楷</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','幼圆')\"><span style=\"font-family:'幼圆'\">幼圆</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontname','宋体')\"><span style=\"font-family:'宋体'\">宋体</span></a>";
            // The execCommand fontsize levels run from 1 to 7. The point sizes shown on each entry
            // are only for the menu's own display.
            this.outputText += "</div><div id=\"WQeditor_FontSize_Menu\" style=\"display:none\">"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',1)\"><span style=\"font-size:8pt;\">1 - 号字</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',2)\"><span style=\"font-size:10pt;\">2 - 号字</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',3)\"><span style=\"font-size:12pt;\">3 - 号字</span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',4)\"><span style=\"font-size:14pt;\">4 - 号字</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',5)\"><span style=\"font-size:16pt;\">5 - 号字</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',6)\"><span style=\"font-size:18pt;\">6 - 号字</span></a>"
                + "<a href=\"JavaScript:WQeditorFamilySelect('fontsize',7)\"><span style=\"font-size:20pt;\">7 - 号字</span></a>";
            // The colour swatches are hidden until ShowMenu copies them into the popup. Each one
            // calls WQeditorColors with its hex value.
            this.outputText += "</div><div id=\"WQeditor_FaceColor\" style=\"display:none\"><div class=\"WQeditor_Colors\">";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#ffffff')\"><span style=\"background-color:#ffffff;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#cfcfcf')\"><span style=\"background-color:#cfcfcf;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#909090')\"><span style=\"background-color:#909090;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#717171')\"><span style=\"background-color:#717171;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#756e76')\"><span style=\"background-color:#756e76;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#232b29')\"><span style=\"background-color:#232b29;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#000000')\"><span style=\"background-color:#000000;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#87f887')\"><span style=\"background-color:#87f887;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#2fe400')\"><span style=\"background-color:#2fe400;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#c1e202')\"><span style=\"background-color:#c1e202;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#f5a200')\"><span style=\"background-color:#f5a200;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#de4200')\"><span style=\"background-color:#de4200;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#fd2300')\"><span style=\"background-color:#fd2300;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#b41705')\"><span style=\"background-color:#b41705;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#5dfbb8')\"><span style=\"background-color:#5dfbb8;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#00c0fc')\"><span style=\"background-color:#00c0fc;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#0098f9')\"><span style=\"background-color:#0098f9;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#042ff8')\"><span style=\"background-color:#042ff8;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#8631ff')\"><span style=\"background-color:#8631ff;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#ff38dc')\"><span style=\"background-color:#ff38dc;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#af1b4d')\"><span style=\"background-color:#af1b4d;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#018eff')\"><span style=\"background-color:#018eff;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#026bdb')\"><span style=\"background-color:#026bdb;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#034aa4')\"><span style=\"background-color:#034aa4;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#032673')\"><span style=\"background-color:#032673;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#009205')\"><span style=\"background-color:#009205;\"></span></a>";
            this.outputText += "<a href=\"JavaScript:WQeditorColors('#02ecf6')\"><span style=\"background-color:#02ecf6;\"></span></a>"
                + "<a href=\"JavaScript:WQeditorColors('#fc2e87')\"><span style=\"background-color:#fc2e87;\"></span></a>";
            // Closes the WQeditor_Colors DIV and the WQeditor_FaceColor template that surrounds
            // it.
            this.outputText += "<del></del></div></div>";
            // The table and server-resource popups load their own pages, built from AbsPath plus
            // the WQeditor folder, into fixed-size iframes.
            this.outputText += "<div id=\"WQeditor_Table\" style=\"display:none\"><iframe frameborder=\"0\" scrolling=\"no\" src=\"" + AbsPath + "WQeditor/WQeditorInsertTable.html\" style=\"width:270px;height:200px;\"></iframe></div>";
            this.outputText += "<div id=\"WQeditor_ServerFile\" style=\"display:none\"><iframe frameborder=\"0\" scrolling=\"no\" src=\"" + AbsPath + "WQeditor/WQeditorInsertServer.aspx\" style=\"width:518px;height:318px;\"></iframe></div>";
            this.outputText += "<script language=\"javascript\" type=\"text/javascript\">";
            // The startup script runs inline, right after the markup above it, so the textarea and
            // iframe already exist. It makes this instance's iframe the active editor and sets
            // designMode on its document.
            this.outputText += "WQeditorHiddenObj=$WQ(\"" + this.ID + "\");WQeditorEdit=false;WQeditorObj=$WQ(\"WQeditorIframe" + this.ID + "\");WQeditorEdit=WQeditorObj.contentWindow;WQeditorEdit.document.designMode=\"On\";";
            // On MSIE the empty document is opened and closed before contentEditable is set on its
            // body, so that a body exists to edit.
            this.outputText += "if(navVersion.indexOf(\"MSIE\")!=-1){" +
                "WQeditorEdit.document.open();WQeditorEdit.document.close();WQeditorEdit.document.body.contentEditable=\"true\";}";
            // Uses addEventListener when the browser has it, otherwise attachEvent. Either way, a
            // click inside the editor closes the popup, and leaving the editor copies its HTML
            // back into the textarea.
            this.outputText += "if(typeof(window.addEventListener) != \"undefined\")" +
                "{WQeditorEdit.addEventListener(\"click\",WQeditorTipopClose,false);WQeditorEdit.addEventListener(\"blur\",function(){WQeditorBlurEvent(\"" + this.ID + "\");},false);}else" +
                "{WQeditorEdit.document.onclick=WQeditorTipopClose;WQeditorEdit.attachEvent(\"onblur\",function(){WQeditorBlurEvent(\"" + this.ID + "\");});}" +
                "WQeditorEdit.document.body.innerHTML=WQeditorHiddenObj.value;WQeditor_Template_Content=WQeditorEdit.document.body.innerText;</script>";
            // Closes the outer WQeditor container opened at the start of the markup.
            this.outputText += "</div>";
            writer.Write(this.outputText);
            // Writes the assembled markup, then lets the base Control render any child controls
            // after it.
            base.Render(writer);
        }
    }
}
