<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_inv" Title="الجرد المخزني" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>الجرد المخزني</h3>
</asp:Content>
