<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_others" Title="الإعدادات العامة" %>
<%@ Register Src="~/userControls/setting_others.ascx" TagPrefix="uc" TagName="setting_others" %>
<%@ Register Src="~/userControls/comp_branch.ascx" TagPrefix="uc" TagName="comp_branch" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:setting_others ID="setting_others" runat="server" />
    <h3>الشركات والفروع</h3>
    <uc:comp_branch ID="comp_branch" runat="server" />
</asp:Content>
