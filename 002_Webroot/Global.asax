<%@ Application Inherits="ASP.global_asax" ClassName="global_asax_app" Language="C#" %>
