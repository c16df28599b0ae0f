<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_items" Title="الأصناف" %>
<%@ Register Src="~/userControls/items.ascx" TagPrefix="uc" TagName="items" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:items ID="items" runat="server" />
</asp:Content>
