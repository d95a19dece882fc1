<%@ Page Language="C#" Inherits="WebGetHtmlTest" %>
<html>
<body>
    <form id="form1" runat="server">
        <input id="TxtUrlWinNoInfo" type="text" runat="server" />
        <input id="TxtTimeout" type="text" runat="server" />
        <input id="Button1" type="submit" value="Button1" runat="server" onserverclick="Button1_ServerClick" />
        <textarea id="HttpText" runat="server" cols="80" rows="20"></textarea>
    </form>
</body>
</html>
