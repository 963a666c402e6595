namespace PeltaVio;

using System;
using System.Net;
using Jalmetec;
using Newtonsoft.Json.Linq;

/// <summary>
/// Synchronous calls to the server; the tokens of the last JSON answer are read with readToken.
/// </summary>
public static class WebSync
{
    private static JObject response;

    public static bool http_get(string url, string query = "")
    {
        response = null;
        try
        {
            using (var client = WebClientUtils.Create())
            {
                string address = string.IsNullOrEmpty(query) ? url : url + "?" + query;
                response = JObject.Parse(client.DownloadString(address));
                return true;
            }
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"GET {url}: {e.Message}", DebugType.ERROR);
            return false;
        }
    }

    public static bool http_put(string url, string data)
    {
        response = null;
        try
        {
            using (var client = WebClientUtils.Create())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                response = JObject.Parse(client.UploadString(url, "PUT", data));
                return true;
            }
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"PUT {url}: {e.Message}", DebugType.ERROR);
            return false;
        }
    }

    public static string readToken(string name, string @default = "")
    {
        JToken token = response?[name];
        return token == null || token.Type == JTokenType.Null ? @default : token.ToString();
    }
}
