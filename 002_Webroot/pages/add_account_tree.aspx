<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_account_tree" Title="دليل الحسابات" %>
<%@ Register Src="~/userControls/account_tree.ascx" TagPrefix="uc" TagName="account_tree" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:account_tree ID="uc_test" runat="server" />
</asp:Content>
