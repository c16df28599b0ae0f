<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_bill" Title="طباعة فاتورة" %>
<%@ Register Src="~/userControls/bill_print.ascx" TagPrefix="uc" TagName="bill_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:bill_print ID="bill_print1" runat="server" />
</asp:Content>
