<%@ Control Language="C#" Inherits="userControls_move_edit" %>
<h3>تحويل مخزني</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_move.aspx" Text="طباعة" />
