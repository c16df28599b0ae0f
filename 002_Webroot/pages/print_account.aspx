<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_account" Title="كشف حساب" %>
<%@ Register Src="~/userControls/account_print.ascx" TagPrefix="uc" TagName="account_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:account_print ID="account_print" runat="server" />
</asp:Content>
