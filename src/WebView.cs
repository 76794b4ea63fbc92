using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens a page in the device browser, which returns at once, so onClosed runs right after. The
/// browser cannot post a form, so the fields of a POST go in the query string.
/// </summary>
public static class WebView
{
    public static void Show(WebViewRequest request, Action onClosed = null)
    {
        string url = request.url;
        if (request.postParameters != null)
        {
            List<string> fields = new List<string>();
            foreach (KeyValuePair<string, string> p in request.postParameters)
            {
                fields.Add(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value));
            }
            url += (url.Contains("?") ? "&" : "?") + string.Join("&", fields.ToArray());
        }
        Application.OpenURL(url);
        if (onClosed != null) onClosed();
    }
}
