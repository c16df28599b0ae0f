<%@ Control Language="C#" Inherits="userControls_offer_edit" %>
<h3>عرض سعر</h3>
