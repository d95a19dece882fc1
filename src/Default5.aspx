<%@ Page Language="C#" Inherits="Default5" %>
<html>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
