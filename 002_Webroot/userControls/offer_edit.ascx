<%@ Control Language="C#" Inherits="userControls_offer_edit" %>
<h3>عرض سعر</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_offer.aspx" Text="طباعة" />
