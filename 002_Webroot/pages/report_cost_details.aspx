<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_cost_details" Title="كشف مركز التكلفة" %>
<%@ Register Src="~/userControls/cost_details_list.ascx" TagPrefix="uc" TagName="cost_details_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:cost_details_list ID="cost_details_list" runat="server" />
</asp:Content>
