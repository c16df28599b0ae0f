<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_adj" Title="تسوية مخزنية" %>
<%@ Register Src="~/userControls/adj_edit.ascx" TagPrefix="uc" TagName="adj_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:adj_edit ID="uc_test" runat="server" />
</asp:Content>
