/*
 * Logs the user out on a button click: it sends an expired copy of every cookie the browser sent,
 * abandons the server session, and empties the request cookie collection.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class websess : System.Web.UI.Page
{
    protected void Button2_Click(object sender, EventArgs e)
    {
        foreach (string name in Request.Cookies.AllKeys)
        {
            // A cookie with the same name and an expiry a day in the past tells the browser to
            // delete its copy.
            Response.Cookies.Add(new HttpCookie(name) { Expires = DateTime.Now.AddDays(-1) });
        }
        Session.Abandon();
        Request.Cookies.Clear();
        Page.Request.Cookies.Clear(); 
    }
}
