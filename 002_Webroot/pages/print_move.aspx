<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_move" Title="طباعة تحويل مخزني" %>
<%@ Register Src="~/userControls/move_print.ascx" TagPrefix="uc" TagName="move_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:move_print ID="move_print" runat="server" />
</asp:Content>
