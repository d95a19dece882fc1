<%@ Page Language="C#" Inherits="Default4" %>
<% DataShowA(); DataShowB(); DataShowC(); DataShowD(); %>
