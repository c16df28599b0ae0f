<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_report_docs" Title="سندات قبض/صرف" %>
<%@ Register Src="~/userControls/docs_list.ascx" TagPrefix="uc" TagName="docs_list" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:docs_list ID="docs_list" runat="server" />
</asp:Content>
