<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_daily" Title="القيود اليومية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>القيود اليومية</h3>
</asp:Content>
