<%@ Control Language="C#" Inherits="userControls_cost_print" %>
