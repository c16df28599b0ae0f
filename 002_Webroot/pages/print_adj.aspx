<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_adj" Title="طباعة تسوية مخزنية" %>
<%@ Register Src="~/userControls/adj_print.ascx" TagPrefix="uc" TagName="adj_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:adj_print ID="adj_print" runat="server" />
</asp:Content>
