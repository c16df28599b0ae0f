<%@ Control Language="C#" Inherits="userControls_doc_print" %>
