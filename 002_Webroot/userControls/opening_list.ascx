<%@ Control Language="C#" Inherits="userControls_opening_list" %>
<h3>قائمة الأرصدة الافتتاحية</h3>
