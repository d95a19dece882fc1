<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        Application["MySqlConn"] = System.Configuration.ConfigurationManager.AppSettings["MySqlConn"];
        Application["TimeZone"] = System.Configuration.ConfigurationManager.AppSettings["TimeZone"];
    }
</script>
