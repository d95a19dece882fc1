<%@ Page Language="C#" Inherits="postaa" %>
<html>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
