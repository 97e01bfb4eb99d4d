<%@ Page Language="C#" AutoEventWireup="true" Inherits="_default" %>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
<form id="form1" runat="server">
User id <asp:TextBox ID="txt_user" runat="server" />
Password <asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" />
<asp:Button ID="btn_login" runat="server" Text="Sign in" OnClick="btn_login_Click" />
<asp:Label ID="lbl_msg" runat="server" />
</form>
</body>
</html>
