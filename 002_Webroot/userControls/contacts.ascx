<%@ Control Language="C#" Inherits="userControls_contacts" %>
<h3>اتصل بنا</h3>
