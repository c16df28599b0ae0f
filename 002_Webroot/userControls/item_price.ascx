<%@ Control Language="C#" Inherits="userControls_item_price" %>
<h3>أسعار الأصناف</h3>
