namespace PeltaVio;

using System;
using System.Diagnostics;
using System.Windows.Forms;
using Newtonsoft.Json;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Serialization;

using Serilog;
using Serilog.Events;

public static class DebugHandler
{
    public static void write_debug(string msg, DebugType type = DebugType.Info, Exception exc = null)
    {
        Log.Write((LogEventLevel)type, exc, msg);
    }

    public static void Write(string msg, DebugType type = DebugType.Info, Exception exc = null)
    {
        write_debug(msg, type, exc);
    }

    public static void dump_object(object obj, string name, bool writeToConsole = false)
    {
        try
        {
            string data = JsonConvert.SerializeObject(obj, Formatting.Indented, JsonConcealContractResolver.CreateJsonSettings());
            write_debug($"Data dump: {name}", DebugType.Debug);
            write_debug(data, DebugType.Debug);
            if (writeToConsole)
            {
                Console.WriteLine(data);
            }
        }
        catch (Exception e)
        {
            write_debug($"Could not dump object: {e.Message}", DebugType.Warning);
        }
    }

    public static void ShowErrorAndThrow(bool console, string message)
    {
        write_debug(message);
        if (console)
        {
            Console.WriteLine(message);
        }
        else
        {
            MessageBox.Show(message, "Error");
        }

        throw new ShownErrorException(message);
    }

    public static void ShowErrorAndCloseProcess(bool console, string message, string prefix)
    {
        write_debug(message);
        Log.Error(prefix + ": " + message);

        if (console)
        {
            Console.WriteLine(message);
        }
        else
        {
            MessageBox.Show(message, "Error");
        }

        var currentProcess = Process.GetCurrentProcess();
        currentProcess.KillProcessTree();
        Environment.Exit(-1);
    }

    public static void ShowErrorAndLog(bool console, string message, string prefix)
    {
        write_debug(message);
        Log.Error(prefix + ": " + message);

        if (console)
        {
            Console.WriteLine(message);
        }
        else
        {
            MessageBox.Show(message, "Error");
        }
    }

    public static void print_section(string section, bool start = true)
    {
        try
        {
            if (start)
            {
                section = $"Start - {section}";
            }
            else
            {
                section = $"End - {section}";
            }

            var hashes = new string('=', section.Length);
            write_debug(hashes);
            write_debug(section);
            write_debug(hashes);
        }
        catch (Exception e)
        {
            write_debug($"Error showing section: {e.Message}", DebugType.Warning);
        }
    }
}

public class ShownErrorException : Exception
{
    public ShownErrorException(string message)
        : base(message)
    {
    }
}
