<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_items_balance" Title="أرصدة الأصناف" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>أرصدة الأصناف</h3>
</asp:Content>
