<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_other_template" Title="تقارير أخرى" %>
<%@ Register Src="~/userControls/report_other_template.ascx" TagPrefix="uc" TagName="report_other_template" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:report_other_template ID="report_other_template" runat="server" />
</asp:Content>
