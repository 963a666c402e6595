/*
 * Runs third-party package patching through a bundled package-manager executable, then reports
 * per-package results to the server. run_updates is the only entry point that chains the steps: it
 * checks that there is work in the settings, makes sure the executable exists (downloading it or
 * moving an older folder), updates it, and clears the static result lists. It then snapshots
 * installed packages and runs installs, upgrades and uninstalls before update_status sends the
 * report. The three static lists and local_app_list are shared state between these calls, so the
 * order in run_updates matters.
 */
using System;
using System.IO;
using PeltaVio;
using System.Net;
using System.Linq;
using Serilog;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services;
using ZenveVia.Common.Tools;
using System.Runtime.Serialization;

namespace Jalmetec {

    /// <summary>
    /// Stateful static class: every result list and the installed-package snapshot live for the
    /// whole process, so concurrent calls to run_updates would share and interleave them.
    /// </summary>
    public static class PatchManager {

        /// <summary>
        /// Each list holds one pm_status per attempted package. install_apps can add to upgrades as
        /// well as installs.
        /// </summary>
        private static readonly List<pm_status> upgrades = new List<pm_status>();
        private static readonly List<pm_status> uninstalls = new List<pm_status>();
        private static readonly List<pm_status> installs = new List<pm_status>();
        /// <summary>
        /// Location of an older layout; is_choco_installed moves that folder to the current one
        /// when only this path exists.
        /// </summary>
        private static string old_choco_path = AppDomain.CurrentDomain.BaseDirectory + "\\chocolatey\\choco.exe";
        private static string choco_path = AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_app_manager\\jalmetec_patch_manager.exe";
        public static string local_app_list { get; set; }

        /// <summary>
        /// Result record for one package. For install and upgrade, items is ["success"] or
        /// ["failed", output], and get_versions may append a version string. For uninstall, items
        /// holds only the check_success result.
        /// </summary>
        private class pm_status {

            public string name;
            public List<string> items;

        }

        public static void run_updates() {
            try {
                // update status
                SyncProgressService.Current.SetStatus("3rd Party Patch Management", true);

                // get settings and fail fast (or install) if empty
                settings = StorageService.Current.PatchManagementSettings;
                // A settings object whose three arrays are all null or empty counts as having
                // nothing to do, so the download and every process call are skipped.
                if (settings == null || ( (settings.Install?.Length ?? 0) == 0 && (settings.Upgrade?.Length ?? 0) == 0 && (settings.Uninstall?.Length ?? 0) == 0 )) {
                    SyncProgressService.Current.SetStatus("No applications to update, moving on", false);
                    return;
                }

                // install
                if ( !is_choco_installed() ) {
                    // install package manager
                    install_chocolatey();
                    // Re-checks after the download because install_chocolatey logs its own errors
                    // and does not report failure.
                    if ( !is_choco_installed() ) {
                        //no point in continuing
                        DebugHandler.write_debug("PM not installed successfully, skipping");
                        return;
                    }
                }

                update_chocolatey();

                // Clears the lists before this run so update_status does not report packages from
                // an earlier run.
                ClearPreviousResults();

                // Must run before the install and upgrade steps, because is_local_app searches the
                // snapshot stored here.
                get_local_apps();

                // Installs run before upgrades. For packages install_apps sends to the upgrades
                // list, a version is appended only when upgrade_apps reaches its get_versions
                // call, which its own null-list return skips.
                install_apps(settings.Install);
                upgrade_apps(settings.Upgrade);
                uninstall_apps(settings.Uninstall);

                update_status();

                SyncProgressService.Current.SetStatus("Done updating applications", false);

            } catch (Exception e) {
                Log.Error(e, "Running updates");
            }
        }

        public static void ClearPreviousResults()
        {
            installs.Clear();
            upgrades.Clear();
            uninstalls.Clear();
        }

        /// <summary>
        /// Upgrades the package manager through the renamed executable, then refreshes that
        /// executable from a plain choco.exe copy. The copy in the app-manager folder takes
        /// priority over the system-wide install.
        /// </summary>
        public static void update_chocolatey() {
            try {
                DebugHandler.write_debug("Updating chocolatey");

                var result = ProcessUtils
                    .ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, "upgrade chocolatey -y");

                DebugHandler.write_debug("Choco update out: " + result, DebugType.verbose);
                var source = AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_app_manager\\choco.exe";
                if ( File.Exists(source) ) {
                    File.Copy(source, choco_path, true);
                } else if ( File.Exists(@"C:\ProgramData\chocolatey\choco.exe") ) {
                    File.Copy(@"C:\ProgramData\chocolatey\choco.exe", choco_path, true);
                }
            } catch (Exception ex) {
                Log.Error(ex, "Choco Update");
            }
        }

        /// <summary>
        /// Downloads a zip to a file next to the app-manager folder and extracts it into that
        /// folder. Failures are only logged, so callers must check is_choco_installed afterwards.
        /// </summary>
        public static void install_chocolatey() {
            try {

                DebugHandler.write_debug("Installing chocolatey");

                var output = AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_app_manager";
                string zip_path = output + ".zip";

                using ( WebClient client = WebClientUtils.Create() ) {
                    client.DownloadFile("https://downloads.example/jalmetec_app_manager.zip", zip_path);
                }
                if ( File.Exists(zip_path) ) {
                    Zipper.UnZip(zip_path, output);
                }


            } catch ( Exception e ) {
                Log.Error(e, "PM install error");
            }
        }

        /// <summary>
        /// Copies the whole old folder into the new one, puts choco.exe under the renamed
        /// executable name, and deletes the old folder. Any exception returns false, which
        /// is_choco_installed passes on as "not installed".
        /// </summary>
        public static bool move_choco_files() {
            try {
                var source = AppDomain.CurrentDomain.BaseDirectory + "\\chocolatey";
                var dest = AppDomain.CurrentDomain.BaseDirectory + "\\jalmetec_app_manager";

                DirectoryCopy(source, dest, true);

                if ( Directory.Exists(dest) && File.Exists(dest + "\\choco.exe") ) {
                    // Copies without overwrite, so this throws if the renamed executable already
                    // exists, and the catch below then returns false.
                    File.Copy($@"{dest}\choco.exe", choco_path);
                }
                
                Directory.Delete(source, true);

                return true;

            } catch ( Exception ex ) {
                Log.Error(ex, "Error renaming Choco");
                return false;
            }
        }

        //validate existing installation
        public static bool is_choco_installed() {
            try {

                // A true result only means the file exists. It does not prove the executable runs.
                if ( File.Exists(choco_path) ) {
                    return true;
                } else if ( File.Exists(old_choco_path) ) {
                    return move_choco_files();
                } else {
                    return false;
                }

            } catch (Exception e) {
                DebugHandler.write_debug("Error looking for chocolatey: " + e.Message, DebugType.error);
                return false;        
            }
        }

        /// <summary>
        /// Rejects null and empty names. Otherwise the first character must be a letter, digit or
        /// underscore, and the rest may also contain dot and hyphen. For example, "git.install"
        /// passes, while "-x" and "a b" fail. This keeps every name used in the command-line
        /// arguments built below to one token.
        /// </summary>
        private static bool is_safe_package_name(string app) {
            return app != null && Regex.IsMatch(app, @"^[A-Za-z0-9_][A-Za-z0-9._\-]*$");
        }

        // A package counts as installed when a line of the local list starts with its name and a space.
        private static bool is_local_app(string app) => Regex.IsMatch(local_app_list, "^" + Regex.Escape(app) + " ", RegexOptions.Multiline);

        //upgrades all apps in $list
        public static void upgrade_apps(string[] list) {
            try {
                DebugHandler.write_debug("Upgrading apps...");

                // Only a null array is skipped here. An empty array still reaches get_versions,
                // which runs one list process.
                if ( list == null ) {
                    DebugHandler.write_debug("Upgrade list empty");
                    return;
                }

                // loop thru our list
                foreach ( string app in list ) {
                    DebugHandler.write_debug("App Name: " + app);

                    if ( !is_safe_package_name(app) ) {
                        Log.Error("Skipping invalid package name: " + app);
                        continue;
                    }

                    DebugHandler.write_debug("Checking for install");

                    // A package not in the snapshot is installed first, then still goes through
                    // the upgrade command below. Its result entry covers only the upgrade.
                    if ( !is_local_app(app) ) {

                        DebugHandler.write_debug("app not found, adding to local list");

                        install_app(app);

                    }

                    SyncProgressService.Current.SetStatus("Updating: " + app, false);


                    string successFailure;
                    var arguments = $"upgrade {app} -y";

                    var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, arguments);
                    if ( result.IsCompletedCorrectly ) {
                        DebugHandler.write_debug("Upgrade out: " + result);
                        // A process that exits correctly can still report package failures, so the
                        // output is checked for failure phrases.
                        successFailure = check_success(app, result.ToAllOutput());
                    } else {
                        successFailure = "Error executing '" + choco_path + " " + arguments + "' process: " + result.ToAllOutput();
                        Log.Error(successFailure);
                    }

					var status = new pm_status {
						name = app,
						items = new List<string>()
					};
                    // Any string other than "success" is a failure: either the whole output or the
                    // process-error message.
                    if (successFailure != "success" ) {
                        status.items.Add("failed");
                        status.items.Add(successFailure);
                    } else {
                        status.items.Add("success");
                    }

                    upgrades.Add(status);

                }

                // Runs once after the loop, so versions are read after all upgrades finish. Every
                // matching entry in upgrades gets a version, including entries added earlier by
                // install_apps.
                get_versions(upgrades);

            } catch ( Exception e ) {
                DebugHandler.write_debug("Upgrading app: " + e.Message, DebugType.error);
            }
        }

        //uninstall $apps
        public static void uninstall_apps(string[] list) {
            try {
                if ( list == null ) {
                    DebugHandler.write_debug("Uninstall list empty");
                    return;
                }
                foreach ( string app in list ) {
                    DebugHandler.write_debug("Uninstalling: " + app);

                    if ( !is_safe_package_name(app) ) {
                        Log.Error("Skipping invalid package name: " + app);
                        continue;
                    }

                    string successFailure;
                    var arguments = $"uninstall {app} -y";

                    var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, arguments);
                    if ( result.IsCompletedCorrectly ) {
                        DebugHandler.write_debug("Uninstall out: " + result);
                        successFailure = check_success(app, result.ToAllOutput());
                    } else {
                        successFailure = "Error executing '" + choco_path + " " + arguments + "' process: " + result.ToAllOutput();
                        Log.Error(successFailure);
                    }
					// Uninstall entries get no "success"/"failed" prefix and no version. Their
					// single item is the check_success result.
					var status = new pm_status {
						items = new List<string>(),
						name = app
					};
					status.items.Add(successFailure);
                    uninstalls.Add(status);

                }
            } catch ( Exception e ) {
                DebugHandler.write_debug("Uninstalling app: " + e.Message, DebugType.error);
            }
        }

		/// <summary>
		/// Stores the full process output, even when the process fails, so is_local_app then
		/// searches error text. If an exception occurs, the previous snapshot is kept.
		/// </summary>
		public static void get_local_apps()
		{
			try
			{
                DebugHandler.write_debug("getting local apps...");

                var arguments = $"list --local-only";
                var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, arguments);
                var output = result.ToAllOutput();
                if (!result.IsCompletedCorrectly)
                {
                    Log.Error("Error getting local apps (" + choco_path + ").");    
                }

                local_app_list = output;
                DebugHandler.write_debug("Local App info: ");
                DebugHandler.write_debug(local_app_list);
            }
            catch ( Exception e ) {
                Log.Error(e, "PM install error");
            }
        }

        //install app
        public static void install_app(string app) {
            // Installs one package without recording a result. Only upgrade_apps uses it, and that
            // caller records the upgrade result instead.
            try {

                if ( !is_safe_package_name(app) ) {
                    Log.Error("Skipping invalid package name: " + app);
                    return;
                }

                SyncProgressService.Current.SetStatus("Installing: " + app, false);

                var result = ProcessUtils.ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, "install " + app + " -y");
                if (!result.IsCompletedCorrectly)
                {
                    Log.Error("Error installing app: '" + app + "' (using '" + choco_path + "').");    
                }
                Log.Debug("Install app: " + result);

            } catch ( Exception e ) {
                DebugHandler.write_debug("Error upgrading app: " + e.Message);
            }
        }

        //get local apps and append version info to $list
        private static void get_versions(List<pm_status> l) {
            // Parses the list output line by line as it arrives. Each line is lower-cased and
            // compared with every lower-cased status name plus a space. For the line "git 2.40.0"
            // and a status named "Git", the second space-separated token "2.40.0" is appended to
            // that status's items. A name matching several entries appends to each one.
            try {

                DebugHandler.write_debug("Gettin version info...");

                var result = ProcessUtils
                    .ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, "list --local-only", (line) =>
                    {
                        line = line.ToLower();
                        DebugHandler.write_debug(line);
                        foreach (pm_status status in l)
                        {
                            if ( line.StartsWith(status.name.ToLower() + " ") ) {
                                string[] el = line.Split(' ');
                                status.items.Add(el[1] ?? "");
                            }
                        }
                    }, (_) => { }, null);

                if (!result.IsCompletedCorrectly)
                {
                    Log.Error("Error getting version info (using '" + choco_path + "'): " + result.ToAllOutput() + ".");    
                }
                
            } catch ( Exception e ) {
                Log.Error(e, "PM install error");
            }
        }

        //check $output for success
        public static string check_success(string app, string output) {
            // Failure is detected only by a count of one or more in either phrasing. "10 packages
            // failed" and "1 package(s) failed" match. "0 packages failed" does not, because the
            // count must start with 1 to 9. Output without either phrase counts as success.
            try {

                if ( Regex.Match(output, @"[1-9][0-9]* packages failed").Success 
                || Regex.Match(output, @"[1-9][0-9]* package\(s\) failed").Success ) {
                    DebugHandler.write_debug("Failure found in choco command");
                    return output;
                } else {
                    //no fail phrase in output? success!
                    return "success";
                }
            } catch ( Exception e ) {
                DebugHandler.write_debug("Checking PM success: " + e.Message, DebugType.error);
                // On a regex error, the raw output is returned, so callers treat it as a failure.
                return output;
            }
        }

        /// <summary>
        /// Serialized with Json.NET, which follows the DataContract names. The body has the shape
        /// {"device_uuid":…,"patch_management":{"status":{"install":{name:[items]},"upgrade":{…},"uninstall":{…}}}}.
        /// The properties have getters only because their dictionaries are filled in place.
        /// </summary>
        [DataContract]
        class PatchManagerResults
        {
            [DataMember(Name = "device_uuid")]
            public string DeviceUuid { get; set; }

            [DataMember(Name = "patch_management")]
            public PatchManagement PatchManagement { get; } = new PatchManagement();
        }

        [DataContract]
        class PatchManagement
        {

            [DataMember(Name = "status")]
            public Status Status { get; } = new Status();
        }

        [DataContract]
        class Status
        {
            [DataMember(Name = "install")]
            public Dictionary<string, string[]> Install { get; } = new Dictionary<string, string[]>();

            [DataMember(Name = "upgrade")]
            public Dictionary<string, string[]> Upgrade { get; } = new Dictionary<string, string[]>();

            [DataMember(Name = "uninstall")]
            public Dictionary<string, string[]> Uninstall { get; } = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Set only by run_updates and read right after for the three package arrays.
        /// </summary>
        private static IPatchManagementSettings settings;

        public static void update_status() {

            try {

				PatchManagerResults results = new PatchManagerResults()
				{
					DeviceUuid = StorageService.Current.Device.Uuid,
				};

                foreach (var status in installs) {
                    // Keeps only the last 100 characters of each item, so a 250-character failure
                    // output is sent as characters 150 to 249. Null items pass through unchanged.
                    // Repeated package names overwrite earlier entries in the dictionary, so the
                    // last result wins.
                    string[] shortenedOutput = status.items.Select(str => str?.Length > 100 ? str.Substring(str.Length - 100) : str).ToArray();
                    results.PatchManagement.Status.Install[status.name] = shortenedOutput;
                }

                foreach (var status in upgrades) {
                    string[] shortenedOutput = status.items.Select(str => str?.Length > 100 ? str.Substring(str.Length - 100) : str).ToArray();
                    results.PatchManagement.Status.Upgrade[status.name] = shortenedOutput;
                }

                foreach (var status in uninstalls) {
                    string[] shortenedOutput = status.items.Select(str => str?.Length > 100 ? str.Substring(str.Length - 100) : str).ToArray();
                    results.PatchManagement.Status.Uninstall[status.name] = shortenedOutput;
                }

                var patch_list = JsonConvert.SerializeObject(results);

                {
                    var helper = new JSON_helper();
                    // Uses the configured server base URL. Errors from the request are caught
                    // below and logged, and nothing is retried.
                    var url = StorageService.Current.Settings.Url + "/device_api/pm_status";

                    helper.http_put(url, patch_list, true);
                }
            } catch (Exception e) {
                Log.Error(e, "PM Status Update Error");
            }
        }

        //install $apps
        public static void install_apps(string[] list) {
            DebugHandler.write_debug("Installing apps...");

            try {
                if ( list == null ) {
                    DebugHandler.write_debug("Install list empty");
                    return;
                }

                foreach ( string app in list ) {
                    DebugHandler.write_debug("App Name: " + app);

                    if ( !is_safe_package_name(app) ) {
                        Log.Error("Skipping invalid package name: " + app);
                        continue;
                    }

                    string valid;
                    // Packages already in the snapshot are upgraded instead of installed, and
                    // their results go into upgrades rather than installs. New packages are
                    // installed with --force.
                    var is_upgrade = is_local_app(app);
                    if ( is_upgrade ) {
                        DebugHandler.write_debug("Upgrading...");
                        valid = "upgrade " + app + " -y";
                    } else {
                        DebugHandler.write_debug("Installing...");
                        valid = "install " + app + " -y --force";
                    }

                    var result = ProcessUtils
                        .ExecuteHiddenApp(TimeSpan.FromHours(1), choco_path, valid);
                    var output = result.ToAllOutput();

                    string successFailure;
                    if ( result.IsCompletedCorrectly ) {
                        DebugHandler.write_debug("install out: " + result);
                        successFailure = check_success(app, output);
                    } else {
                        successFailure = "Error executing '" + choco_path + " " + valid + "' process: " + output;
                        Log.Error(successFailure);
                    }

					var status = new pm_status {
						name = app,
						items = new List<string>()
					};
                    if ( successFailure != "success" ) {
                        status.items.Add("failed");
                        status.items.Add(successFailure);
                    } else {
                        status.items.Add("success");
                    }

                    if (is_upgrade) {
                        upgrades.Add(status);
                    } else  {
                        installs.Add(status);
                    }
                }
                // Versions are collected only for the installs list here. Entries sent to upgrades
                // get versions later, in upgrade_apps.
                get_versions(installs);

            } catch ( Exception e ) {
                DebugHandler.write_debug("Installing app: " + e.Message, DebugType.error);
            }
            
        }

        /// <summary>
        /// Recursive copy used only by move_choco_files. CopyTo with overwrite set to false throws
        /// when a file already exists at the destination. The error is logged and rethrown, so the
        /// caller returns false and the source folder is not deleted.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs) {
            try{
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if ( !dir.Exists ) {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

                // Subdirectories are listed before the destination is created. When the
                // destination is inside the source, the new folder is therefore not copied into
                // itself.
                DirectoryInfo[] dirs = dir.GetDirectories();
                // If the destination directory doesn't exist, create it.
                if ( !Directory.Exists(destDirName) ) {
                    Directory.CreateDirectory(destDirName);
                }

                // Get the files in the directory and copy them to the new location.
                FileInfo[] files = dir.GetFiles();
                foreach ( FileInfo file in files ) {
                    string temppath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(temppath, false);
                }

                // If copying subdirectories, copy them and their contents to new location.
                if ( copySubDirs ) {
                    // Each subdirectory is copied with the same flag, so the whole tree is copied
                    // depth-first.
                    foreach ( DirectoryInfo subdir in dirs ) {
                        string temppath = Path.Combine(destDirName, subdir.Name);
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                    }
                }
            }
            catch ( Exception e ) {
                DebugHandler.write_debug("Copying directory: " + e.Message, DebugType.error);
                throw;
            }
        }
    }
}
