<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_inv_check" Title="مطابقة مخزنية" %>
<%@ Register Src="~/userControls/inv_check_edit.ascx" TagPrefix="uc" TagName="inv_check_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:inv_check_edit ID="uc_test" runat="server" />
</asp:Content>
