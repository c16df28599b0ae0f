<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_reports_others" Title="تقارير أخرى" %>
<%@ Register Src="~/userControls/reports_others.ascx" TagPrefix="uc" TagName="reports_others" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:reports_others ID="uc_test" runat="server" />
</asp:Content>
