<%@ Control Language="C#" Inherits="userControls_inv_edit" %>
<h3>جرد مخزني</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_inv.aspx" Text="طباعة" />
