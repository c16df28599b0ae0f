<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_inv" Title="طباعة جرد مخزني" %>
<%@ Register Src="~/userControls/inv_print.ascx" TagPrefix="uc" TagName="inv_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:inv_print ID="inv_print" runat="server" />
</asp:Content>
