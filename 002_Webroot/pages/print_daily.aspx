<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_daily" Title="طباعة قيد يومي" %>
<%@ Register Src="~/userControls/daily_print.ascx" TagPrefix="uc" TagName="daily_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:daily_print ID="uc_test" runat="server" />
</asp:Content>
