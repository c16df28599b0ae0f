<%@ Control Language="C#" Inherits="userControls_adj_edit" %>
<h3>تسوية مخزنية</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_adj.aspx" Text="طباعة" />
