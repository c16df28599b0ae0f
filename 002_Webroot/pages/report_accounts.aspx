<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_accounts" Title="الحسابات" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>الحسابات</h3>
</asp:Content>
