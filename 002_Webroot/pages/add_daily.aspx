<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_daily" Title="قيد يومي" %>
<%@ Register Src="~/userControls/daily_edit.ascx" TagPrefix="uc" TagName="daily_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:daily_edit ID="daily_edit" runat="server" />
</asp:Content>
