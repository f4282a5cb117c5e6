<%@ Page Language="C#" AutoEventWireup="true" CodeFile="FrontendUserManagement.aspx.cs" Inherits="SystemAdmin_FrontendUserManagement" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>前台用户管理</title></head>
<body>
<form id="form1" runat="server">
<asp:GridView ID="gvFrontendUserList" runat="server" AutoGenerateColumns="false" DataKeyNames="ID"
    OnRowDataBound="gvFrontendUserList_RowDataBound" OnRowCommand="gvFrontendUserList_RowCommand">
    <Columns>
        <asp:BoundField DataField="LoginName" HeaderText="用户名" />
        <asp:BoundField DataField="Status" HeaderText="状态" />
        <asp:TemplateField HeaderText="操作">
            <ItemTemplate>
                <asp:LinkButton ID="lbtnDisableUser" runat="server" CommandArgument='<%# Eval("ID") %>' />
                <asp:LinkButton ID="lbtnDisableComment" runat="server" CommandArgument='<%# Eval("ID") %>' />
                <asp:LinkButton ID="lbtnDisableMessage" runat="server" CommandArgument='<%# Eval("ID") %>' />
            </ItemTemplate>
        </asp:TemplateField>
    </Columns>
</asp:GridView>
</form>
</body>
</html>
