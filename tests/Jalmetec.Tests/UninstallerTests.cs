using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts.Models;
using Jalmetec.Service.Services;
using Jalmetec.Uninstaller;
using Xunit;
using ZenveVia.Common.Tools;

namespace Jalmetec.Tests
{
    public class UninstallerTests
    {
        private const string Exe = "Jalmetec.Uninstaller.exe";
        private const string ShopKey = "shop";
        private const string ShopNameKey = "shop_name";

        /// <summary>The product key the installer writes; values are put back as they were.</summary>
        private class ProductRegistry : BrinefenRegistryServiceBase
        {
            public void Restore(string name, Result<string> saved)
            {
                if (saved.IsSuccess) SetProductValue(name, saved.Value);
                else RemoveValue(RootKey, ProductKey, name, true);
            }
        }

        /// <summary>Runs the test on an agent whose installer saved a shop with an uninstall code.</summary>
        private static async Task WithInstalledShop(Func<Task> test)
        {
            var registry = new ProductRegistry();
            var shop = registry.TryGetProductValue(ShopKey);
            var shopName = registry.TryGetProductValue(ShopNameKey);
            try
            {
                StorageService.SaveShop(new Shop { Name = "Test Shop", UninstallCode = "1234" });
                await test();
            }
            finally
            {
                registry.Restore(ShopKey, shop);
                registry.Restore(ShopNameKey, shopName);
            }
        }

        /// <summary>What the last run wrote to the uninstaller's log, from its first line on.</summary>
        private static string LastRunLog()
        {
            var file = Directory.GetFiles(PathUtils.ToProgramDataPath("logs"), "Jalmetec.Uninstaller2*.log").Max();
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var log = reader.ReadToEnd();
                return log.Substring(log.LastIndexOf("Run Jalmetec uninstaller", StringComparison.Ordinal));
            }
        }

        [Fact]
        public Task AnUninstallRunsUpToTheServiceStop() => WithInstalledShop(() =>
        {
            var (exitCode, _) = ProgramRunner.Run(Exe, "-s --uninstall-code 1234");
            var output = LastRunLog();

            Assert.Equal(1, exitCode);
            Assert.Contains("Uninstalling Jalmetec of Test Shop", output);
            Assert.Contains("Stopping the app and the service", output);
            // Mono has no ServiceController: the flow ends there, before anything is removed.
            Assert.Contains("NotImplementedException", output);
            Assert.DoesNotContain("Undoing the Windows Update schedule", output);
            return Task.CompletedTask;
        });

        [Fact]
        public Task AWrongUninstallCodeRemovesNothing() => WithInstalledShop(async () =>
        {
            // Not an admin run: the stored code is asked for. Reaching the service stop would throw here.
            var exitCode = await Program.RunUninstaller(new UninstallOptions { UninstallCode = "0000" });

            Assert.Equal(UninstallerExitCode.InvalidUninstallCode, exitCode);
        });

        [Fact]
        public void HelpEndsWithZero()
        {
            var (exitCode, output) = ProgramRunner.Run(Exe, "--help");

            Assert.Equal(0, exitCode);
            Assert.Contains("--uninstall-code", output);
        }

        [Fact]
        public async Task ASecondInstanceEndsWhileTheInstallMutexIsHeld()
        {
            // Named mutexes are process-local under Mono, so the second instance runs in this process.
            var main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            using (InstallerMutex.GetInstallMutex(ProductNameProvider.Instanse.MainName, out var firstRun))
            {
                Assert.True(firstRun);

                Assert.Equal(-2, await (Task<int>)main.Invoke(null, new object[] { new[] { "-s" } }));
            }
        }
    }
}
