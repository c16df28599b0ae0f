<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_cost" Title="كشف مركز التكلفة" %>
<%@ Register Src="~/userControls/cost_print.ascx" TagPrefix="uc" TagName="cost_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:cost_print ID="cost_print" runat="server" />
</asp:Content>
