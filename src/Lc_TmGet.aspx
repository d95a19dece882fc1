<%@ Page Language="C#" Inherits="Lc_TmGet" %>
