<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_balance_sheet" Title="الميزانية العمومية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>الميزانية العمومية</h3>
</asp:Content>
