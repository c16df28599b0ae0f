<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_trail_balance" Title="ميزان المراجعة" %>
<%@ Register Src="~/userControls/trail_balance.ascx" TagPrefix="uc" TagName="trail_balance" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:trail_balance ID="trail_balance" runat="server" />
</asp:Content>
