<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_logs" Title="السجل" %>
<%@ Register Src="~/userControls/logs.ascx" TagPrefix="uc" TagName="logs" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:logs ID="uc_test" runat="server" />
</asp:Content>
