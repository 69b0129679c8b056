<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Register Assembly="WQeditor" Namespace="WQeditor" TagPrefix="WQ" %>
<%-- Test page: a second editor inside a naming container, beside the first. --%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        UserControl box = new UserControl { ID = "Box" };
        Holder.Controls.Add(box);
        box.Controls.Add(new WQeditor.WQTextBox { ID = "Editor2" });
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>WQeditor</title></head>
<body>
    <form id="form1" runat="server">
        <WQ:WQTextBox ID="Editor1" runat="server" />
        <asp:PlaceHolder ID="Holder" runat="server" />
        <asp:Button ID="Save" runat="server" Text="Save" />
    </form>
</body>
</html>
