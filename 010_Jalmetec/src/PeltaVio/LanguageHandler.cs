namespace PeltaVio;

using System;
using Newtonsoft.Json;

using ZenveVia.Common.Tools;

using Serilog;
using Serilog.Events;

public static class LanguageHandler
{
    public static string[] get_languages(string url_path, string apikey)
    {
        try
        {
            WebSync.http_get($"{url_path}/device_api/languages", $"shop_api_key={apikey}");
            return JsonConvert.DeserializeObject<string[]>(WebSync.readToken("languages")) ?? new[] { "en" };
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"error getting languages: {e.Message}", DebugType.ERROR);
            return new[] { "en" };
        }
    }
}
