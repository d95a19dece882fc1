/*
 * Fetches a page by HTTP GET and blocks until the response arrives or Timeout passes. It then
 * calls vGetBack with the body text, or calls vErrorBack with the exception message. Because
 * everything runs on the caller's thread, both callbacks run before the method returns.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

public class ClsHttpWebGet
{
    public delegate void RequestGetBack(string vGetHttpText);
    public delegate void RequestErrorBack(string vErrorInfo);

    public int Timeout = 100000; //毫秒
    public string WebUrl;

    //GET 请求：最多等 Timeout 毫秒，返回前把内容交给 vGetBack，或把错误信息交给 vErrorBack
    public void OpenHttp_Get_Async(string vUrl, RequestGetBack vGetBack, RequestErrorBack vErrorBack)
    {
        string vText;
        try
        {
            HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(vUrl);
            IAsyncResult myResult = myRequest.BeginGetResponse(null, null);
            // On timeout the request is aborted and a Timeout WebException is thrown, so it
            // reaches vErrorBack like any other failure.
            if (!myResult.AsyncWaitHandle.WaitOne(Timeout))
            {
                myRequest.Abort();
                throw new WebException("The request timed out", WebExceptionStatus.Timeout);
            }
            using (HttpWebResponse myResponse = (HttpWebResponse)myRequest.EndGetResponse(myResult))
            {
                // For "text/html; charset=gb2312" this reads gb2312; with no charset the body is
                // decoded as UTF-8, and an unknown name makes GetEncoding throw into vErrorBack.
                Match charset = Regex.Match(myResponse.ContentType ?? "", @"charset=""?([\w-]+)", RegexOptions.IgnoreCase);
                Encoding encoding = charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8;
                using (StreamReader myReader = new StreamReader(myResponse.GetResponseStream(), encoding))
                {
                    vText = myReader.ReadToEnd();
                }
            }
        }
        catch (Exception ex)
        {
            // An HTTP error status such as 404 also throws from EndGetResponse, so only its
            // message arrives here, not the page body.
            vErrorBack(ex.Message);
            return;
        }
        vGetBack(vText);
    }
}
