/*
 * Makes a chosen assembly appear as the entry assembly. It builds an AppDomainManager, sets its
 * private entry-assembly field through reflection, and installs it as the current domain's
 * manager.
 */
using System;
using System.Reflection;

namespace Jalmetec.Tools
{
	public class Testing
	{
		public static void SetEntryAssembly()
		{
			SetEntryAssembly(Assembly.GetCallingAssembly());
		}

		public static void SetEntryAssembly(Assembly assembly)
		{
			var entry = new AppDomainManager();
			entry.GetType()
			     .GetField("m_entryAssembly",
			               BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(entry, assembly);

			var domain = AppDomain.CurrentDomain;
			domain.GetType()
			      .GetField("_domainManager", BindingFlags.NonPublic | BindingFlags.Instance)
			      ?.SetValue(domain, entry);
		}
	}
}
