<%@ Page Language="C#" Inherits="pages_download_" %>
