<%@ Page Language="C#" Inherits="index" %>
<html>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
