<%@ Control Language="C#" Inherits="userControls_move_edit" %>
<h3>تحويل مخزني</h3>
