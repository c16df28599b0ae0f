<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_item_price" Title="أسعار الأصناف" %>
<%@ Register Src="~/userControls/item_price.ascx" TagPrefix="uc" TagName="item_price" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:item_price ID="uc_test" runat="server" />
</asp:Content>
