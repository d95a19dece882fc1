<%@ Page Language="C#" Inherits="Lc_Tmpl" %>
