<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_upgrade" Title="تحديث البرنامج" %>
<%@ Register Src="~/userControls/upgrade_uc.ascx" TagPrefix="uc" TagName="upgrade_uc" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:upgrade_uc ID="upgrade_uc" runat="server" />
</asp:Content>
