/*
 * Runs the agent installation steps in order and reports progress either to the console or to a
 * progress window that lives on its own STA thread. InstallBrinefen unpacks the files and creates
 * the device remotely. It then writes device, shop and trigger data to the registry and storage,
 * registers the service, and removes temporary install data. Its integer result becomes the
 * caller's exit code. InstallProgress and UserWantsToUninstall reach the window through
 * InstallStatus, which starts the window thread on first use, and Dispose closes the window and
 * waits for that thread to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using Flurl;
using LanlaLia.Squirrel;
using LanlaLia.Utils;
using Jalmetec.Tools;
using Microsoft.Win32;
using PeltaVio;
using Jalmetec.Service.Services;
using Newtonsoft.Json.Linq;
using ZenveVia.Common.Tools;
using ZenveVia.Common.Tools.Services.FileDownloadService;
using System.Diagnostics.Contracts;
using Jalmetec.Tools.Services;
using Newtonsoft.Json;


namespace LanlaLia
{
	public class Installer : IDisposable
	{
		/// <summary>
		/// Read only when StartUIThread builds the window, so changing it after the window exists
		/// has no effect on the step count shown.
		/// </summary>
		private int TotalSteps;
		private int styleColor;

		/// <summary>
		/// Static, so the UI thread and its ready signal are shared by every Installer instance
		/// instead of being owned by one.
		/// </summary>
		private static Thread _uiThread;
		/// <summary>
		/// Set by StartUIThread once _progressBar exists, then waited on and reset by InstallStatus
		/// so that a later thread start needs a fresh signal.
		/// </summary>
		private static readonly ManualResetEventSlim _uiThreadSlim = new ManualResetEventSlim();
		private FrmProgress _progressBar;

		public Installer(int styleColor, int totalSteps = 5)
		{
			this.styleColor = styleColor;
			this.TotalSteps = totalSteps;
		}

		private FrmProgress InstallStatus {
			get {
				if (_progressBar == null)
				{
					_uiThread = new Thread(this.StartUIThread);
					_uiThread.SetApartmentState(ApartmentState.STA);
					_uiThread.Start();
					// The wait is capped at 3 seconds. If the thread has not signalled by then,
					// the getter returns _progressBar as it stands, which may still be null, so
					// callers use null-conditional access.
					_uiThreadSlim.Wait(TimeSpan.FromSeconds(3));
					_uiThreadSlim.Reset();
				}
				return _progressBar;
			}
		}

		/// <summary>
		/// Returns 0 on success, 5 for a relative install path, 3 when the old service is still
		/// registered, 7 when device creation fails, and 1 after a ShownErrorException. Any other
		/// exception is logged, the install path is cleaned, and the exception is rethrown.
		/// isConsoleMode only decides whether the reboot dialog is shown; the other console checks
		/// read installationConfig.ConsoleMode.
		/// </summary>
		public async Task<int> InstallBrinefen(bool isConsoleMode, InstallationConfig installationConfig)
		{
			string installPath = installationConfig.InstallPath;
			if (!Path.IsPathRooted(installPath))
			{
				DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "Installation path should be absolute, not relative", "Installer" + installationConfig.IsMigration);
				return 5;
			}
			// Checked again here even though the caller may already have run the uninstaller, so a
			// service that survived removal stops the install before any files are written.
			if (ExistingInstallationChecker.ServiceIsInstalled(installationConfig.MigrationMode))
			{
				DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "A previous version of the agent was not fully removed from this machine, a reboot is required.", nameof(ExistingInstallationChecker.ServiceIsInstalled));
				return 3;
			}

			try
			{
				var brinefenRegistryService = InstallerDependencyResolver.BrinefenRegistryServiceLazy.Value;

				// Prepare.
				this.InstallProgress("Installing application files", installationConfig);
				DebugHandler.Write("Downloading nuget package to `" + installPath + "`", DebugType.Info);

				NewGenerationInstaller newInstaller = new NewGenerationInstaller("LanlaLia.Resources",
					(isError, description, exception) => {
						// Error callbacks log the description followed by the exception on a new
						// line; other messages log the description, or an empty string when it is
						// null.
						var message = isError
							? $"{description}\r\n{exception}"
							: description ?? "";
						DebugHandler.Write(message);
					});

				// Extract the packed installation folder.
				newInstaller.Unpack(installPath, installationConfig);

				this.InstallProgress("Creating Device", installationConfig);
				var createDeviceResult = await DeviceCreator.CreateDevice(installationConfig);
				if (createDeviceResult.IsFailure) {
					DebugHandler.ShowErrorAndLog(installationConfig.ConsoleMode, "Error trying to create device. Please contact support for assistance.", "Create Device");
					return 7;
				}

				// Every step from here on reads createDeviceResult.Value, so it must stay after
				// the failure check above.
				SaveComputerUuid(brinefenRegistryService, createDeviceResult.Value);

				this.InstallProgress("Saving Device information", installationConfig);
				// Save the triggers as computer registry key
				TriggersUtils.SaveTriggers(installationConfig);

				save_device_info(brinefenRegistryService, createDeviceResult.Value, installationConfig);
				SyncAddons(createDeviceResult.Value, installationConfig);

				this.InstallProgress("Saving Shop information", installationConfig);
				// Never null: on any lookup failure GetShopInfo returns an empty Shop, so SaveShop
				// and the branding download still run, with default field values.
				Jalmetec.Contracts.Models.Shop shopInfo = GetShopInfo(createDeviceResult.Value, installationConfig);

				// Save shop_token and shop_token_data
				StorageService.SaveShop(shopInfo);

				this.InstallProgress("Gathering system information", installationConfig);
				// In a .NET custom format string the slash is replaced by the current culture's
				// date separator, so the stored text can differ between machines.
				RegistryHandler.write_key("install_date", DateTime.Now.ToString("MM/dd/yyyy"), RegistryValueKind.String);
				WindowsUpdateHandler.post_wpm_status(WindowsUpdateHandler.gather_data(createDeviceResult.Value.Uuid, false), installationConfig.Url.ToString());

				if (installationConfig.MigrationMode)
				{
					// Copies the Emsisoft scan and report-upload dates from the Jalmetec registry
					// location to the Brinefen one before the service is registered.
					TransferRegistryData(BrinefenRegistryService.GetJalmetecRegistryService(), BrinefenRegistryService.GetBrinefenRegistryService());
				}

				this.InstallProgress("Register application files", installationConfig);

				// if I try to write to the registry **after** the service starts this breaks because the service will be using the registry entries at the same time
				int rc = newInstaller.RegisterService();
				if (rc != 0) {
					DebugHandler.Write($"Error registering application files ({rc})", DebugType.ERROR);
					DebugHandler.ShowErrorAndThrow(installationConfig.ConsoleMode, "Error registering application files. Please contact support for assistance.");
				}

				// Download branding icon and logo
				var brandingService = new BrandingService(shopInfo.Name, null);
				brandingService.DownloadIconAndLogo(shopInfo.BrandingIcon, shopInfo.BrandingLogo);

				if (installationConfig.CustomerFacing)
				{
					RegistryHandler.write_key("customer_install_success", "true", RegistryValueKind.String);
				}

				// Runs only after registration succeeded; CleanupFiles logs its own failures, so
				// they never fail the install.
				CleanupFiles();
				if (!installationConfig.ConsoleMode) {
					InstallStatus?.ShowInstallComplete(180000);
				}

				// When the .NET 4.6.2 flag was passed, a GUI install ends with the reboot prompt,
				// while console mode returns straight away.
				if (installationConfig.NET462Installed)
				{
					if (isConsoleMode)
					{
						return 0;
					}

					using (FrmRebootRequired rebootDlg = new FrmRebootRequired(installationConfig))
					{
						rebootDlg.ShowDialog();
					}
				}

				return 0;
			}
			catch (ShownErrorException ex)
			{
				DebugHandler.Write("Error installing Brinefen agent.", DebugType.ERROR, ex);
				// Both catch blocks remove the partly written install folder. A
				// ShownErrorException is mapped to exit code 1 instead of propagating.
				CleanupHelper.CleanupUnsuccessfulInstall(installPath);

				return 1;
			}
			catch (Exception ex)
			{
				DebugHandler.Write("Error installing Brinefen agent.", DebugType.ERROR, ex);
				CleanupHelper.CleanupUnsuccessfulInstall(installPath);
				throw;
			}
		}

		/// <summary>
		/// Bind calls each setter only when the matching getter succeeded, so a missing source
		/// value leaves the target untouched instead of overwriting it.
		/// </summary>
		internal static void TransferRegistryData(IBrinefenRegistryService jalmetecRegistryService, IBrinefenRegistryService brinefenRegistryService)
		{
			// Set the last scan date to the date we last got an update from EMSISOFT.
			jalmetecRegistryService.GetEmsisoftLastScanDate()
				.Bind(brinefenRegistryService.SetEmsisoftLastScanDate);

			jalmetecRegistryService.GetEmsisoftLastReportUploadDate()
				.Bind(brinefenRegistryService.SetEmsisoftLastReportUploadDate);
		}

		private static void SaveComputerUuid(IBrinefenRegistryServiceBase brinefenRegistryServiceBase, CreateDeviceResponse createDeviceResponse)
		{
			DebugHandler.Write("Saving Computer UUID to registry...", DebugType.Info);
			var computerUuid = brinefenRegistryServiceBase.GetComputerUuid();
			// Keeps an existing computer UUID. The server's value is written only when reading
			// fails or returns blank or whitespace, so reinstalling on the same machine preserves
			// the earlier identifier.
			if (computerUuid.IsFailure || string.IsNullOrWhiteSpace(computerUuid.Value))
			{
				brinefenRegistryServiceBase.SetComputerUuid(createDeviceResponse.ComputerUuid);
			}
		}

		private static void save_device_info(IBrinefenRegistryServiceBase brinefenRegistryServiceBase, CreateDeviceResponse createDeviceResponse, InstallationConfig installationConfig)
		{
			// One try covers all the writes, so the first failing write skips the rest; the error
			// is logged and never reaches the caller.
			try
			{
				brinefenRegistryServiceBase.SetUuid(createDeviceResponse.Uuid);

				PeltaVio.RegistryHandler.write_key("CompName", installationConfig.CompanyName, RegistryValueKind.String);
				PeltaVio.RegistryHandler.write_key("OwnerName", installationConfig.CustomerName, RegistryValueKind.String);
				PeltaVio.RegistryHandler.write_key("OwnerContact", installationConfig.CustomerEmail, RegistryValueKind.String);
				PeltaVio.RegistryHandler.write_key("OwnerPhone", installationConfig.CustomerPhone, RegistryValueKind.String);

				PeltaVio.RegistryHandler.write_key("language", installationConfig.Language, RegistryValueKind.String);
			}
			catch (Exception ex)
			{
				DebugHandler.Write("Error saving device settings: " + ex.Message);
			}
		}

		// Request the device's shop info from the shop API
		public static Jalmetec.Contracts.Models.Shop GetShopInfo(CreateDeviceResponse createDeviceResponse, InstallationConfig installationConfig)
		{
			try
			{
				Url urlObj = installationConfig.Url;
				// If Url is null the request path has no host part. After a successful call, the
				// shop JSON is taken from WebSync.readToken("shop") and deserialized.
				if (WebSync.http_get(urlObj?.ToString() + "/device_api/sync_device",
						$"device_uuid={createDeviceResponse.Uuid}")) {

					return JsonConvert.DeserializeObject<Jalmetec.Contracts.Models.Shop>(WebSync.readToken("shop"));
				}
				else {
					DebugHandler.Write("Error getting shop info, moving on");
				}
			}
			catch (Exception ex)
			{
				DebugHandler.Write("Error saving shop settings: " + ex.Message);
			}

			return new Jalmetec.Contracts.Models.Shop();
		}

		private static void SyncAddons(CreateDeviceResponse createDeviceResponse, InstallationConfig installationConfig)
		{
			try
			{
				// Request body shape: device_uuid plus a monitoring object {monitoring, pm} and a
				// managed_av object {enabled, license}, built from the config's flags and key.
				JObject data = new JObject();
				data["device_uuid"] = createDeviceResponse.Uuid;

				JObject monitoring = new JObject();
				JObject managed_av = new JObject();

				monitoring["monitoring"] = installationConfig.Monitoring;
				monitoring["pm"] = installationConfig.PatchManagement;
				managed_av["enabled"] = installationConfig.MAV;
				managed_av["license"] = installationConfig.EmsisoftKey;

				data["monitoring"] = monitoring;
				data["managed_av"] = managed_av;

				Url urlObj = installationConfig.Url;
				// The PUT result is ignored and only exceptions are logged, so addon sync never
				// stops the install.
				WebSync.http_put(urlObj?.ToString() + "/device_api/device/addon", data.ToString());
			}
			catch (Exception ex)
			{
				DebugHandler.Write("Error posting addon settings: " + ex.Message);
			}
		}

		public static void CleanupFiles()
		{
			try
			{
				string assemblyLocation = AppDomain.CurrentDomain.BaseDirectory;
				// Plain concatenation relies on BaseDirectory ending in a directory separator,
				// giving the InstallData folder beside the running executable.
				string dataDir = assemblyLocation + @"InstallData";
				if (Directory.Exists(dataDir))
				{
					Directory.Delete(dataDir, true);
				}
			}
			catch (Exception ex)
			{
				DebugHandler.Write("Error cleaning up install files: " + ex.Message);
			}
		}

		/// <summary>
		/// In console mode this only prints. Otherwise the first call triggers window creation
		/// through InstallStatus, and calls from a non-UI thread are marshalled with Invoke, which
		/// blocks until SetMessage has run. Any failure falls back to printing the message.
		/// </summary>
		public void InstallProgress(string msg, InstallationConfig installationConfig)
		{
			try
			{
				if (installationConfig.ConsoleMode)
				{
					Console.WriteLine(msg);
					return;
				}

				if (InstallStatus?.InvokeRequired == true) {
					InstallStatus.Invoke(new Action<String>(this.InstallStatus.SetMessage), new[] { msg });
				}
				else {
					InstallStatus?.SetMessage(msg);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(msg);
				DebugHandler.Write("error updating install progress: " + ex.Message);
			}
		}

		public bool UserWantsToUninstall()
		{
			// With no window available the answer defaults to true, so the caller goes ahead with
			// uninstalling. Reading InstallStatus here can itself start the window thread.
			if (this.InstallStatus == null)
			{
				return true;
			}

			if (this.InstallStatus.InvokeRequired) {
				// Invoke runs the form's prompt on the window's own thread and blocks until it
				// returns; the object result is unboxed to bool.
				return (bool)this.InstallStatus.Invoke(new Func<bool>(this.InstallStatus.UserWantsToUninstall));
			}
			else {
				return this.InstallStatus.UserWantsToUninstall();
			}
		}

		// Runs on a new thread (uiThread) for new-style installation because new-style installations are asynchronous.
		// This allows the installation process running on a background thread to call InstallProgress,
		// which then marshals back onto the UI thread to update the install status.
		private void StartUIThread()
		{
			// Created on this STA thread so that the form's handle and message loop belong to it;
			// styleColor and TotalSteps are read only here.
			_progressBar = new FrmProgress(this.styleColor, this.TotalSteps);
			_progressBar.Show();
			_progressBar.BringToFront();

			// Signal to this.InstallStatus that _progressBar has been initalized.
			_uiThreadSlim.Set();

			// Call Application.Run at the end of the UI thread, so that the new-style installation
			// will re-use the thread and event loop for its main UI.
			Application.Run(_progressBar);
		}

		public void Dispose()
		{
			if (_progressBar != null)
			{
				try
				{
					if (_progressBar.InvokeRequired) {
						// Close is marshalled to the UI thread. Closing the form that was passed
						// to Application.Run ends that message loop, so the thread can finish.
						_progressBar?.Invoke((Action) (() => _progressBar?.Close()));
					}
					else {
						_progressBar?.Close();
					}


					_progressBar = null;

					// Waits up to 3 seconds for the UI thread to exit, then aborts it. Any
					// exception during shutdown is swallowed, so Dispose never throws.
					if (_uiThread?.Join(TimeSpan.FromSeconds(3)) == false) {
						_uiThread.Abort();
					}
				}
				catch (Exception)
				{
				}
			}

			GC.SuppressFinalize(this);
		}
	}
}
