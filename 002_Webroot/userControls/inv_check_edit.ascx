<%@ Control Language="C#" Inherits="userControls_inv_check_edit" %>
<h3>مطابقة مخزنية</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_inv_check.aspx" Text="طباعة" />
