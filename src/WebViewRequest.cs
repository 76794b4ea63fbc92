using System.Collections.Generic;

/// <summary>
/// A page for WebView: a GET of the url, or a POST of form fields to it.
/// </summary>
public class WebViewRequest
{
    public string url;
    public Dictionary<string, string> postParameters; // null for a GET

    public static WebViewRequest GetRequest(string url)
    {
        return new WebViewRequest() { url = url };
    }

    public static WebViewRequest PostRequest(string url, Dictionary<string, string> parameters)
    {
        return new WebViewRequest() { url = url, postParameters = parameters };
    }
}
