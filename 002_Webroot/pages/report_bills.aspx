<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_bills" Title="الفواتير" %>
<%@ Register Src="~/userControls/bills_list.ascx" TagPrefix="uc" TagName="bills_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:bills_list ID="bills_list1" runat="server" />
</asp:Content>
