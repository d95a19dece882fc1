<%@ Page Language="C#" Inherits="websess" %>
<html>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="Button2" runat="server" Text="Button2" OnClick="Button2_Click" />
    </form>
</body>
</html>
