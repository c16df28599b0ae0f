<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_opening" Title="قائمة الأرصدة الافتتاحية" %>
<%@ Register Src="~/userControls/opening_list.ascx" TagPrefix="uc" TagName="opening_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:opening_list ID="uc_test" runat="server" />
</asp:Content>
