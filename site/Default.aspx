<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register Assembly="WQeditor" Namespace="WQeditor" TagPrefix="WQ" %>
<script runat="server">
    string FilePath { get { return Server.MapPath("~/" + FileName.Text); } }

    protected void Editor1_ServerOpen(object sender, EventArgs e)
    {
        Result.Text = "ReadFile: " + Editor1.ReadFile(FilePath);
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        Result.Text = "SaveFile: " + Editor1.SaveFile(FilePath, true);
    }

    protected void Web_Click(object sender, EventArgs e)
    {
        Result.Text = "ReadWeb: " + Editor1.ReadWeb(Address.Text);
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>WQeditor</title>
</head>
<body>
    <form id="form1" runat="server">
        <WQ:WQTextBox ID="Editor1" runat="server" WQeditorStyle="Green" Width="700" Height="300"
            UploadFileExtension=".jpg|.png|.gif|.txt" OnServerOpen="Editor1_ServerOpen" />
        <p>
            File <asp:TextBox ID="FileName" runat="server" Text="content.html" />
            <a id="Open" href="<%= Page.ClientScript.GetPostBackClientHyperlink(Editor1, "") %>">Open</a>
            <asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
        </p>
        <p>
            Address <asp:TextBox ID="Address" runat="server" Text="http://" />
            <asp:Button ID="Web" runat="server" Text="ReadWeb" OnClick="Web_Click" />
        </p>
        <p><asp:Label ID="Result" runat="server" /></p>
    </form>
</body>
</html>
