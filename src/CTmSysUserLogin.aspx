<%@ Page Language="C#" Inherits="CTmSysUserLogin" %>
