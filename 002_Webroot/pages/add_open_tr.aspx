<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_open_tr" Title="رصيد افتتاحي" %>
<%@ Register Src="~/userControls/transactions/opening.ascx" TagPrefix="uc" TagName="opening" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:opening ID="uc_test" runat="server" />
</asp:Content>
