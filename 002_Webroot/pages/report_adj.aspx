<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_adj" Title="التسويات المخزنية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>التسويات المخزنية</h3>
</asp:Content>
