<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_inv_check" Title="طباعة مطابقة مخزنية" %>
<%@ Register Src="~/userControls/inv_check_print.ascx" TagPrefix="uc" TagName="inv_check_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:inv_check_print ID="uc_test" runat="server" />
</asp:Content>
