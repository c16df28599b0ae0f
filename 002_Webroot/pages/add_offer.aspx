<%@ Page Language="C#" MasterPageFile="~/MainMaster2.master" Inherits="pages_add_offer" Title="عرض سعر" %>
<%@ Register Src="~/userControls/offer_edit.ascx" TagPrefix="uc" TagName="offer_edit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <uc:offer_edit ID="offer_edit" runat="server" />
</asp:Content>
