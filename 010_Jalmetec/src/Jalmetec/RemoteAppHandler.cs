namespace Jalmetec;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using PeltaVio;
using Jalmetec.Contracts.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;
using Serilog;

public static class RemoteAppHandler
{
    public static List<RemoteApplication>? load_data()
    {
        try
        {
            return JsonConvert.DeserializeObject<List<RemoteApplication>>(RegistryHandler.read_key("remote_apps"));
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Loading Data: {e.Message}", DebugType.ERROR);
            return new List<RemoteApplication>();
        }
    }

    public static void save_data(RemoteApplication[]? apps)
    {
        try
        {
            string remote_apps = JsonConvert.SerializeObject(apps);
            RegistryHandler.write_key("remote_apps", remote_apps, Microsoft.Win32.RegistryValueKind.String);
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Saving Data: {e.Message}", DebugType.ERROR);
        }
    }

    public static void download_apps(RemoteApplication[] apps)
    {
        using (LogScope.Push("RemoteApp::Download"))
        {
            download_apps_impl(apps);
        }
    }

    public static void download_apps_impl(RemoteApplication[] apps)
    {
        foreach (RemoteApplication app in apps)
        {
            if (app.Type != "file")
            {
                continue;
            }

            try
            {
                Uri url = new Uri(app.Application);
                if (string.IsNullOrEmpty(Path.GetExtension(url.LocalPath)))
                {
                    continue;
                }

                string fileName = Path.GetFileName(url.LocalPath);
                string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

                if (File.Exists(localPath))
                {
                    Log.Debug("File {fileName} already exists, downloading skipped.", fileName);
                    continue;
                }

                Log.Debug("Downloading app {appName} file {fileName} from {uri}.", app.Title, fileName, url);

                using (var client = WebClientUtils.Create())
                {
                    client.DownloadFile(app.Application, localPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to download files of the application <{name}>", app.Title);
            }
        }
    }

    public static void run_app(string name, RemoteApplication[] apps)
    {
        using (LogScope.Push("RemoteApp::Run"))
        {
            run_app_impl(name, apps);
        }
    }

    private static void run_app_impl(string name, RemoteApplication[] apps)
    {
        try
        {
            RemoteApplication app = apps.FirstOrDefault(p => p.Title == name);
            if (app is null)
            {
                Log.Warning("Couldn't find the app by name.");
                return;
            }

            Log.Debug("Invoking '{type}' app '{name}'", app.Type, name);

            switch (app.Type)
            {
                case "browser":
                case "url":
                case "portal":
                    Process.Start(app.Application);
                    break;

                case "file":
                    var fileUri = new Uri(app.Application);
                    string fileName = Path.GetFileName(fileUri.LocalPath);
                    string localPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

                    var queryArgs = ParseQueryArgs(fileUri.Query);
                    if (fileName.EndsWith(".ps1", StringComparison.OrdinalIgnoreCase))
                    {
                        var psArgs = queryArgs.Select(t => $" {QuoteArgument("-" + t.Key)} {QuoteArgument(t.Value ?? "")}").StringConcat();
                        using (Process cmdProc = Process.Start(new ProcessStartInfo
                               {
                                   FileName = "powershell.exe",
                                   Arguments = $"-ExecutionPolicy Unrestricted -File \"{localPath}\" {psArgs}",
                                   WindowStyle = ProcessWindowStyle.Hidden,
                                   UseShellExecute = false,
                                   CreateNoWindow = true,
                               }))
                        {
                        }
                    }
                    else
                    {
                        using (Process cmdProc = Process.Start(localPath))
                        {
                        }
                    }

                    break;
                case "mail":
                    var mail = JObject.Parse(app.Application);
                    var email = (string)mail["email"];
                    var subject = (string)mail["subject"];

                    Process.Start($"mailto:{email}?subject={Uri.EscapeDataString(subject ?? "")}");
                    break;

                case "cmd":
                    string[] commands = app.Application.Split('&');
                    foreach (var command in commands)
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe");
                        startInfo.Arguments = $"/C {command}";
                        startInfo.CreateNoWindow = true;
                        startInfo.UseShellExecute = false;
                        using (Process proc = Process.Start(startInfo))
                        {
                        }
                    }

                    break;
            }
        }
        catch (Exception e)
        {
            DebugHandler.write_debug($"Running App: {e.Message}", DebugType.ERROR);
        }
    }

    private static IEnumerable<KeyValuePair<string, string>> ParseQueryArgs(string query)
    {
        return EnumerateArgs(HttpUtility.ParseQueryString(query));

        static IEnumerable<KeyValuePair<string, string>> EnumerateArgs(NameValueCollection args)
        {
            for (int i = 0; i < args.Count; i++)
            {
                string key = args.GetKey(i);
                string value = args.Get(i);
                yield return key != null
                    ? new KeyValuePair<string, string>(key, value)
                    : new KeyValuePair<string, string>(value, null);
            }
        }
    }

    /// <summary>
    /// Quotes one argument as the Windows command line parser reads it back: quotes are escaped, and
    /// backslashes before a quote or at the end are doubled.
    /// </summary>
    private static string QuoteArgument(string value)
    {
        return "\"" + Regex.Replace(Regex.Replace(value, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
    }
}
