<%@ Control Language="C#" Inherits="userControls_logs" %>
<h3>السجل</h3>
