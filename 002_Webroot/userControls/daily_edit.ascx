<%@ Control Language="C#" Inherits="userControls_daily_edit" %>
<h3>قيد يومي</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_daily.aspx" Text="طباعة" />
