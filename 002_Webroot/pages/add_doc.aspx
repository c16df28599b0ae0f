<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_doc" Title="سندات قبض/صرف" %>
<%@ Register Src="~/userControls/transactions/doc_in.ascx" TagPrefix="uc" TagName="doc_in" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:doc_in ID="doc_in" runat="server" />
</asp:Content>
