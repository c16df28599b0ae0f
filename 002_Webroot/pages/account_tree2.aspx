<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_account_tree2" Title="شجرة الحسابات" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>شجرة الحسابات</h3>
</asp:Content>
