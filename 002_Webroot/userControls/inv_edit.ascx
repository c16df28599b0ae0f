<%@ Control Language="C#" Inherits="userControls_inv_edit" %>
<h3>جرد مخزني</h3>
