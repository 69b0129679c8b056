<%@ Page Language="C#" Inherits="WQeditor_WQeditorInsertServer" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>服务器资源</title>
    <style type="text/css">
        body{margin:0px;padding:2px;font-size:12px;font-family:"Tahoma","Arial";background-color:<%= wqstylecolors[2] %>;}
        .bar{padding:2px;}
        .bar a{text-decoration:none;color:<%= wqstylecolors[1] %>;}
        #list{height:220px;overflow:auto;background-color:#FFFFFF;border:solid 1px <%= wqstylecolors[3] %>;margin:2px 0px;}
        #list div{float:left;width:72px;height:72px;margin:4px;text-align:center;overflow:hidden;cursor:pointer;}
        #list div img{max-width:48px;max-height:48px;border:0px;}
        #list div.selected{background-color:<%= wqstylecolors[1] %>;color:#FFFFFF;}
    </style>
    <script type="text/javascript">
        var selectedPath = "", selectedItem = null;
        function openDir(path) { location.href = "WQeditorInsertServer.aspx?wurl=" + encodeURIComponent(path); }
        function reload(query) { location.href = "WQeditorInsertServer.aspx?wurl=" + encodeURIComponent(document.getElementById("currentPath").value) + query; }
        function selectDir(path, element) {
            if (selectedItem) selectedItem.className = "";
            selectedItem = element; selectedItem.className = "selected"; selectedPath = path;
        }
        function ImageExt(type) { reload("&fileshowico=" + type); }
        function htmlText(text) { return text.replace(/&/g, "&amp;").replace(/"/g, "&quot;").replace(/</g, "&lt;"); }
        function SelectInsertFile(url, extension) {
            url = htmlText(url);
            var name = url.substring(url.lastIndexOf("/") + 1);
            if (/^\.(gif|png|bmp|jpg|jpeg)$/i.test(extension))
                parent.WQeditorInsertHTML("<img src=\"" + url + "\" alt=\"" + name + "\" />");
            else
                parent.WQeditorInsertHTML("<a href=\"" + url + "\">" + name + "</a>");
        }
        function addDir() {
            var name = prompt("新建文件夹", "");
            if (name) reload("&action=add&dirname=" + encodeURIComponent(name));
        }
        function renameItem() {
            if (!selectedItem) return;
            var name = prompt("重命名", selectedItem.getElementsByTagName("label")[0].textContent);
            if (name) reload("&action=ren&cdirname=" + encodeURIComponent(selectedPath) + "&dirname=" + encodeURIComponent(name));
        }
        function deleteItem() {
            if (selectedItem && confirm("删除 " + selectedPath + " ?")) reload("&action=delete&ddirname=" + encodeURIComponent(selectedPath));
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" action="WQeditorInsertServer.aspx">
        <div class="bar">
            <input type="button" id="backBtn" value="返回" onclick="openDir(document.getElementById('backPath').value)" />
            <input type="button" id="addBtn" value="新建文件夹" onclick="addDir()" />
            <input type="button" id="renBtn" value="重命名" onclick="renameItem()" />
            <input type="button" id="delBtn" value="删除" onclick="deleteItem()" />
            <%= ImageExtBtn %>
            <asp:TextBox ID="filePath" runat="server" ReadOnly="true" />
        </div>
        <div id="list"><%= SystemList %></div>
        <div class="bar">
            <asp:FileUpload ID="ftpFile" runat="server" />
            <asp:Button ID="saveBtn" runat="server" Text="上传" OnClick="ftpBtn_Click" />
            <asp:HiddenField ID="backPath" runat="server" />
            <asp:HiddenField ID="currentPath" runat="server" />
        </div>
    </form>
</body>
</html>
