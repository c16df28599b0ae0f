<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_move" Title="التحويلات المخزنية" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>التحويلات المخزنية</h3>
</asp:Content>
