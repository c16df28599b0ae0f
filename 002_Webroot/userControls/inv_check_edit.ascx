<%@ Control Language="C#" Inherits="userControls_inv_check_edit" %>
<h3>مطابقة مخزنية</h3>
