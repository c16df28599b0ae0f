<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_doc" Title="طباعة سند" %>
<%@ Register Src="~/userControls/doc_print.ascx" TagPrefix="uc" TagName="doc_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:doc_print ID="uc_test" runat="server" />
</asp:Content>
