<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_currency" Title="العملات" %>
<%@ Register Src="~/userControls/currency.ascx" TagPrefix="uc" TagName="currency" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:currency ID="uc_test" runat="server" />
</asp:Content>
