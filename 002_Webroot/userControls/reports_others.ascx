<%@ Control Language="C#" Inherits="userControls_reports_others" %>
<h3>تقارير أخرى</h3>
