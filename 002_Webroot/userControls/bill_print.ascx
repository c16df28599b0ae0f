<%@ Control Language="C#" Inherits="userControls_bill_print" %>
