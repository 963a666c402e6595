/*
 * Removes an installed product, choosing the mode from the first argument and taking a path as the
 * second. "--new" stops and removes the running app, deletes the install, parent and ProgramData
 * folders (keeping logs), and removes the uninstall registry key in both views. It then shows a
 * completion dialog unless --silent is given. "--old" only deletes the path. Main sets productName
 * and logger before either mode runs, and both modes depend on them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Logging;

namespace Jalmetec.Uninstaller.Tools
{
	static class Program
	{
		private static ICustomLogger logger;
		private static string productName;

		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				// The mutex is held for the whole run; whether it was newly created is only logged
				// and does not stop a second instance.
				bool isNewGuard;
				// ReSharper disable once ObjectCreationAsStatement
				using(new System.Threading.Mutex(true,
				    "INSTALLER-A32C299C-E895-4A2B-B690-3C73661D7063", out isNewGuard))
				{
					// At least two parameters needed
					if (args.Length < 2)
					{
						return;
					}

					productName = SimpleCustomLogger.GetProductName();
					logger = CreateLogger();
					logger.Information($"Running {productName}.Uninstaller.Tools (the guard mutex is new: {isNewGuard})");

					// Arguments are compared exactly and case-sensitively, so an unknown first
					// argument does nothing; --silent may appear at any position.
					if (args[0] == "--new")
					{
						RemoveNewVersion(args[1], args.Any(s => s == "--silent"));
					}
					else if (args[0] == "--old")
					{
						RemoveOldVersion(args[1]);
					}
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Error running Jalmetec.Uninstaller.Tools");
			}
		}

		private static void RemoveOldVersion(string path)
		{
			FileUtils.DeleteDirectoryIfExist(path);
		}

		private static void RemoveNewVersion(string path, bool silentMode)
		{
			try
			{
				// The uninstall key name is the entry file name up to its first dot, e.g.
				// "Jalmetec.Uninstaller.Tools.exe" gives "Jalmetec".
				var uninstallRegistryName = Path.GetFileName(Assembly.GetEntryAssembly().Location).Split('.').FirstOrDefault();

				var stoppingAppHelper = new StoppingAppHelper(logger, SimpleCustomLogger.GetProductName());
				stoppingAppHelper.Stop();
				stoppingAppHelper.Remove();

				DeleteProductDirectories(path);
				DeleteSubtree("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + uninstallRegistryName,
					RegistryView.Registry32);
				DeleteSubtree("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + uninstallRegistryName,
					RegistryView.Registry64);
			}
			catch (Exception e)
			{
				logger.Error(e, "Error removing new version.");
			}
			finally
			{
				
				// This runs even when removal failed, so the user still sees the dialog unless
				// silent mode was requested.
				if (!silentMode)
				{
					var uninstallCompleted = new UninstallCompleted();
					uninstallCompleted.ShowDialog();
				}
			}
		}

		private static void DeleteProductDirectories(string path)
		{
			try
			{
				FileUtils.DeleteDirectoryIfExist(path);

				// The parent of the install path is deleted as well, but only when it holds
				// nothing besides SquirrelTemp.
				var rootDirectory = Path.GetDirectoryName(path);
				if (!DirectoryContainsOtherProducts(rootDirectory))
				{
					FileUtils.DeleteDirectory(rootDirectory);
				}

				var programDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					productName);
				// If the ProgramData folder is missing, enumeration throws, so this step and the
				// file loop are skipped into the catch.
				foreach (var subdirectory in Directory.EnumerateDirectories(programDataDirectory))
				{
					//don't remove logs
					if (Path.GetFileName(subdirectory) != "logs")
					{
						FileUtils.DeleteDirectory(subdirectory);
					}
				}

				foreach (var file in Directory.EnumerateFiles(programDataDirectory))
				{
					FileUtils.DeleteFile(file);
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Error deleting product directories.");
			}
		}

		private static void DeleteSubtree(string key, RegistryView view)
		{
			RegistryKey rootKey = null;

			try
			{
				rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
				rootKey.DeleteSubKeyTree(key);
			}
			catch (Exception exception)
			{
				// A failure, such as a missing key, is only logged, so the other registry view is
				// still tried.
				logger.Information($"Error deleting registry subtree: {key} {view}\r\n{exception.Message}");
			}
			finally
			{
				rootKey?.Close();
			}
		}

		private static bool DirectoryContainsOtherProducts(string path)
		{
			// Returning true for an empty or missing path blocks deletion; a folder holding only
			// SquirrelTemp returns false and gets deleted.
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			{
				return true;
			}

			foreach (var entry in Directory.EnumerateFileSystemEntries(path))
			{
				if (Path.GetFileName(entry) != "SquirrelTemp")
				{
					return true;
				}
			}

			return false;
		}

		private static ICustomLogger CreateLogger()
		{
			string path;
			try
			{
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					productName, "logs", $"{productName}.Uninstaller.Tools.log");
			}
			catch (Exception)
			{
				// If the path cannot be built, the logger receives null.
				path = null;
			}

			return new SimpleCustomLogger(path);
		}
	}
}
