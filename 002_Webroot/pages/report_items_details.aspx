<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_items_details" Title="كرت الصنف" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>كرت الصنف</h3>
</asp:Content>
