/*
 * Uploads the local debug log to a server endpoint and, after a successful upload, archives it
 * into a logs subfolder. dump_log reads jalmetec_debug.txt from the application base directory. It
 * wraps the text in a JSON object with the device uuid and a local timestamp, and posts it to the
 * configured settings URL plus "/logdump". move_log runs only when the post returns true. Both
 * methods catch and log their own exceptions, so a failed upload leaves the file in place for a
 * later call.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using PeltaVio;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Jalmetec
{
    public static class LegacyLogDumper
    {
        public static void dump_log()
        {
            try
            {
                DebugHandler.print_section("Log Dumper");

                JSON_helper Request = new JSON_helper();

                string URI = Jalmetec.Service.Services.StorageService.Current.Settings.Url + "/logdump";
                string debugLog;
                JObject rss = new JObject();

                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_debug.txt"))
                {
                    debugLog = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_debug.txt");

                    rss["uuid"] = Jalmetec.Service.Services.StorageService.Current.Device.Uuid;
                    rss["log"] = debugLog;
                    // Twelve-hour clock with AM/PM marker, unlike the 24-hour stamp used for the
                    // archived file name.
                    rss["time"] = DateTime.Now.ToString("MM_dd_yyyy hh:mm:ss tt");

                    if (Request.http_post(URI, rss.ToString(), false))
                    {
                        DebugHandler.write_debug("Successfully dumped logs", DebugType.SUCCESS);
                        DebugHandler.print_section("Log Dumper", false);
                        // Archiving comes after the post succeeds, so a log is moved away only
                        // once the server has accepted it.
                        move_log();
                    }
                }
                else
                {
                    DebugHandler.write_debug("Could not find debug log to dump", DebugType.WARNING);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Log Dump Error");
            }
          
        }

        /// <summary>
        /// Archives the debug log under a timestamped name such as
        /// "jalmetec_debug20240307140509.txt".
        /// </summary>
        private static void move_log()
        {
            try
            {
                

                // The existence check is repeated here because move_log does its own work
                // independently of dump_log's read.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_debug.txt"))
                {
                    if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\logs"))
                    {
                        System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\logs");
                    }
                    // Two moves within the same second produce the same target name; File.Move
                    // then throws and the catch below logs it as a warning.
                    File.Move(AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_debug.txt", AppDomain.CurrentDomain.BaseDirectory + "\\logs\\jalmetec_debug" + DateTime.Now.ToString("yyyyMMddHHmmss") +  ".txt");
                }
            }
            catch (Exception e)
            {
                DebugHandler.write_debug("Error moving debug logs: " + e.Message, DebugType.WARNING);
            }
        }
    }
}
