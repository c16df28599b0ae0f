<%@ Control Language="C#" Inherits="userControls_upgrade_uc" %>
<h3>تحديث البرنامج</h3>
