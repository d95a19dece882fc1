/*
 * Lets a user enter a URL and a timeout, then starts an asynchronous HTTP GET through
 * ClsHttpWebGet. The fetched text or the error text arrives through one of two callbacks, which
 * show it in the HttpText area and hand it to ClsAutoexeOpenWin for saving.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class WebGetHtmlTest : System.Web.UI.Page
{ 
    protected HtmlInputText TxtUrlWinNoInfo;
    protected HtmlInputButton Button1;
    protected HtmlInputText TxtTimeout;
    protected HtmlTextArea HttpText;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {

    }


    static int DivideByTwo(int num)
    {
        if ((num & 1) == 1)
        {
            throw new ArgumentException("Number must be even", "num");
        }
        return num / 2;
    }


    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        try
        {

            string vHttpUrl = TxtUrlWinNoInfo.Value;

            // An empty URL ends the click silently and leaves the text area unchanged.
            if (string.IsNullOrEmpty(vHttpUrl))
            {
                return;
            }


            ClsHttpWebGet clsWebGet = new ClsHttpWebGet();
            // A non-numeric timeout makes int.Parse throw, and the catch below shows that message
            // in the text area.
            clsWebGet.Timeout = int.Parse(TxtTimeout.Value);
            clsWebGet.WebUrl = vHttpUrl;

            clsWebGet.OpenHttp_Get_Async(vHttpUrl, new ClsHttpWebGet.RequestGetBack(WebRequestGetBack), new ClsHttpWebGet.RequestErrorBack(WebRequestErrorBack));


        }
        catch (Exception ex)
        { 
            HttpText.Value = ex.Message;
        }

    } 


    #region  ===== 请求返回数据 ========

    public void WebRequestGetBack(string vGetHttpText)
    {
        HttpText.Value = vGetHttpText;

        WebDataSave(vGetHttpText);
    }

    public void WebRequestErrorBack(string vErrorInfo)
    {
        HttpText.Value = vErrorInfo;

        WebDataSave(vErrorInfo);
    }


    public void WebDataSave(string vText)
    {
        ClsAutoexeOpenWin WebGetHtmlWinNo = new ClsAutoexeOpenWin();
        WebGetHtmlWinNo.SqlConn = Application["MySqlConn"].ToString();
        WebGetHtmlWinNo.GameType = "P3";//先固定三D

        // Both the success and the error callback route their text through this same
        // WebRequestErrorBack call on ClsAutoexeOpenWin.
        WebGetHtmlWinNo.WebRequestErrorBack(vText);
    }

    #endregion



}
