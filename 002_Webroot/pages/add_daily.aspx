<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_daily" Title="قيد يومي" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>قيد يومي</h3>
</asp:Content>
