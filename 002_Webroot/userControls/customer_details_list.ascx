<%@ Control Language="C#" Inherits="userControls_customer_details_list" %>
<h3>كشف حساب</h3>
<asp:HyperLink ID="print_link" runat="server" NavigateUrl="~/pages/print_account.aspx" Text="طباعة" />
