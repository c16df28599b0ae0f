<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_account_tree2_cc" Title="مراكز التكلفة" %>
<%@ Register Src="~/userControls/account_tree2_cc.ascx" TagPrefix="uc" TagName="account_tree2_cc" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:account_tree2_cc ID="cc" runat="server" />
</asp:Content>
