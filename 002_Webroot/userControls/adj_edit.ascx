<%@ Control Language="C#" Inherits="userControls_adj_edit" %>
<h3>تسوية مخزنية</h3>
