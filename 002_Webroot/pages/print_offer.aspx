<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_print_offer" Title="طباعة عرض سعر" %>
<%@ Register Src="~/userControls/offer_print.ascx" TagPrefix="uc" TagName="offer_print" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:offer_print ID="offer_print" runat="server" />
</asp:Content>
