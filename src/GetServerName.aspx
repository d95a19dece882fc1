<%@ Page Language="C#" Inherits="GetServerName" %>
<%= Server.MachineName %>
