<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_unit_item" Title="وحدات الأصناف" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>وحدات الأصناف</h3>
</asp:Content>
