<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_move" Title="تحويل مخزني" %>
<%@ Register Src="~/userControls/move_edit.ascx" TagPrefix="uc" TagName="move_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:move_edit ID="move_edit" runat="server" />
</asp:Content>
