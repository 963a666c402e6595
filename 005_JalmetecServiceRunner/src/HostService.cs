/*
 * Hosts a Windows service whose real work lives in a separately versioned assembly. Main takes a
 * root name from the running executable's file name, has RunnerBase load "<root>.Service.exe", and
 * the service overrides forward start, stop, shutdown and session-change events to it by method
 * name. Run from a console, the same start and stop calls happen around a wait for input;
 * otherwise the service control manager drives them. ProjectInstaller registers the service under
 * the same root name, as LocalSystem with delayed automatic start, and writes install-time -u and
 * -a options into the service's command line, which OnStart forwards with the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;

#pragma warning disable CA1806
#pragma warning disable CS8632

namespace Jalmetec.Service.Runner
{
    public class HostService : ServiceBase
    {
        /// <summary>
        /// Static because Main builds it before any HostService exists, and every override reaches
        /// the implementation through it.
        /// </summary>
        private static RunnerBase runner;
        private IContainer components;

        static void Main(string[] args)
        {
            var entryAssemblyFileName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            // Text before the first dot: Foo.Runner.exe gives Foo, so the implementation looked
            // for is Foo.Service.exe.
            var rootName = entryAssemblyFileName.Split('.').FirstOrDefault();
            runner = new RunnerBase($"{rootName}.Service.exe", "Jalmetec.Service.HostServiceImplementation");

            using (var service = new HostService())
            {
                service.CanHandleSessionChangeEvent = true;
                service.CanShutdown = true;
                // With no service control manager to call them, OnStart and OnStop are called
                // directly around a wait for input.
                if (Environment.UserInteractive)
                {
                    using (var native = new NativeConsole())
                    {
                        service.OnStart(args);
                        Console.WriteLine("Press Enter to stop " + service.ServiceName + "...");
                        Console.Read();
                        service.OnStop();
                    }
                }
                else
                    ServiceBase.Run(service);
            }
        }

        //---< ctor/dtor >------------------------------------------------------ 
        private HostService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Under the service control manager with a debugger attached, this asks for
                // 1,000,000 ms (about 16.7 minutes), so a start paused in the debugger is not
                // timed out.
                if (Debugger.IsAttached && !Environment.UserInteractive)
                {
                    RequestAdditionalTime(1000000);
                }

                // The process command line is forwarded, not args. It holds the executable path
                // plus the options that Install wrote into the service's image path, while args
                // holds only start parameters.
                var cliArgs = Environment.GetCommandLineArgs();

                object[] parameters = { cliArgs, Environment.UserInteractive };
                runner.InvokeMethod(nameof(OnStart), parameters);
            }
            catch (Exception ex) when (ex is TargetInvocationException || ex is MissingMethodException || ex is FileLoadException)
            {
                // Reflection wraps exceptions raised inside the implementation in
                // TargetInvocationException, and the other two types cover load failures. The
                // runner then tries to rebuild its own config. If a new config is written the
                // process exits with a fixed code; otherwise the exception is rethrown and the
                // start fails.
                Console.WriteLine($"TargetInvocationException load error: {ex}");
                RequestAdditionalTime(3000);
                runner.BuildServiceConfigAndRestart();
                throw;
            }
        }

        protected override void OnStop()
        {
            runner.InvokeMethod(nameof(OnStop));
        }

        protected override void OnShutdown()
        {
            // Main sets CanShutdown, so this runs at system shutdown and takes the same stop path.
            OnStop();
        }

        protected override void OnSessionChange(System.ServiceProcess.SessionChangeDescription changeDescription)
        {
            try
            {
                // Any exception from the implementation or from the base call is discarded, so a
                // session event never stops the service.
                runner.InvokeMethod(nameof(OnSessionChange), new object[] { changeDescription });
                base.OnSessionChange(changeDescription);
            }
            catch (Exception)
            { }
        }

        protected override void Dispose(bool disposing)
        {
            // free managed resources 
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // call base clase dispose implementation
            base.Dispose(disposing);
        }

        /// <summary>
        /// The name must match the one ProjectInstaller registers. Both take the file-name root,
        /// here of the entry assembly and there of the installer's own assembly, which are the same
        /// file when the service runs from this executable.
        /// </summary>
        private void InitializeComponent()
        {
            var entryAssemblyFileName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            var rootName = entryAssemblyFileName.Split('.').FirstOrDefault();
            ServiceName = rootName;
        }
    }

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            // Before the installers are set up, this removes any event log source already
            // registered under the service name. On failure the error goes to
            // CommonApplicationData\<root>\logs\ProjectInstaller.log and construction continues.
            var entryAssemblyFileName = Path.GetFileName(typeof(ProjectInstaller).Assembly.Location);
            var rootName = entryAssemblyFileName.Split('.').FirstOrDefault();

            try
            {
                if (EventLog.SourceExists(rootName))
                {
                    EventLog.DeleteEventSource(rootName);
                }
            }
            catch (Exception ex)
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), rootName, "logs"));
                File.WriteAllText(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        rootName,
                        "logs",
                        $"{nameof(ProjectInstaller)}.log"),
                    $"Error deleting event source {rootName}\n{ex}");
            }

            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // Example: C:\svc\Foo.exe with /u=X becomes "C:\svc\Foo.exe" -u "X". The quotes keep a
            // path with spaces intact once options follow it.
            var assemblyPathWithParams = new StringBuilder(Context.Parameters["assemblypath"]);
            if (assemblyPathWithParams[0] != '"')
            {
                assemblyPathWithParams.Insert(0, '"');
                assemblyPathWithParams.Append('"');
            }

            // process BrinefenSsl install options
            var downloadUrl = GetParameter('u', "url");
            if (downloadUrl != null)
            {
                // Embedded quotes are removed, so a value cannot close its own quotes and split
                // into extra arguments.
                assemblyPathWithParams.Append(" -u \"" + downloadUrl.Replace("\"", string.Empty) + "\"");
            }
            var autoupdateUrl = GetParameter('a', "autoupdate_url");
            if (autoupdateUrl != null)
            {
                assemblyPathWithParams.Append(" -a \"" + autoupdateUrl.Replace("\"", string.Empty) + "\"");
            }

            // modify assembly path parameter
            Context.Parameters["assemblypath"] = assemblyPathWithParams.ToString();

            // do base install
            base.Install(stateSaver);
        }

        /// <summary>
        /// The short form wins: given both /u and /url, the /u value is used. The result is null
        /// when neither is present, and then no option is appended.
        /// </summary>
        private string GetParameter(char shortName, string fullName)
        {
            // check short name
            var result = Context.Parameters["" + shortName];
            if (result != null)
            {
                return result;
            }

            // check full name
            return Context.Parameters[fullName];
        }

        protected override void Dispose(bool disposing)
        {
            // free managed resources 
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // call base clase dispose implementation
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var entryAssemblyFileName = Path.GetFileName(typeof(ProjectInstaller).Assembly.Location);
            var rootName = entryAssemblyFileName.Split('.').FirstOrDefault();
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            //
            // serviceProcessInstaller
            //
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;
            //
            // serviceInstaller
            //
            serviceInstaller.DelayedAutoStart = true;
            serviceInstaller.ServiceName = rootName;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            //
            // ProjectInstaller
            //
            Installers.AddRange(
                new Installer[] {
                    serviceProcessInstaller,
                    serviceInstaller});
        }
    }
}
