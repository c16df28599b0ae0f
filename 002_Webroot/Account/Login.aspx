<%@ Page Language="C#" Inherits="Account_Login" %>
<!DOCTYPE html>
<html dir="rtl">
<head runat="server"><meta charset="utf-8" /><title>تسجيل الدخول</title></head>
<body>
    <form id="form1" runat="server">
        <h2>تسجيل الدخول</h2>
        <p>اسم المستخدم <asp:TextBox ID="user_name" runat="server" /></p>
        <p>كلمة المرور <asp:TextBox ID="password" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btn_login" runat="server" Text="دخول" OnClick="btn_login_Click" />
        <asp:Label ID="message" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
