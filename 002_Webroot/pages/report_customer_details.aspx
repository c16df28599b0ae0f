<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_customer_details" Title="كشف حساب" %>
<%@ Register Src="~/userControls/customer_details_list.ascx" TagPrefix="uc" TagName="customer_details_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:customer_details_list ID="uc_test" runat="server" />
</asp:Content>
