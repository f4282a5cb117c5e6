<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="SystemAdmin_Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>管理员登录</title></head>
<body>
<form id="form1" runat="server">
<asp:Login ID="loginAdmin" runat="server" OnAuthenticate="loginAdmin_Authenticate" FailureText="用户名或密码错误。" />
</form>
</body>
</html>
