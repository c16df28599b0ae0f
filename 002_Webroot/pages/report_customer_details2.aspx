<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_customer_details2" Title="كشف حساب" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>كشف حساب</h3>
</asp:Content>
