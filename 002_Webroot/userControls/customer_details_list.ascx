<%@ Control Language="C#" Inherits="userControls_customer_details_list" %>
<h3>كشف حساب</h3>
