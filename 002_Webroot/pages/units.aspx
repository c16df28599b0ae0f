<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_units" Title="الوحدات" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>الوحدات</h3>
</asp:Content>
