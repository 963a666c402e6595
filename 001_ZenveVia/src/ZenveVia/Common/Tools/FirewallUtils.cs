/*
 * Manages Windows Firewall entries through the COM firewall API: application rules through the
 * policy object (INetFwPolicy2) and globally open ports through the manager object (INetFwMgr) on
 * the current profile. Each COM object is wrapped in ComRAII inside a using block, so it is
 * released when the call ends. The add and remove methods first check that the firewall service
 * MpsSvc is running and return silently if not; the two by-path query methods skip that check.
 * AddApplication keeps one inbound and one outbound allow rule per name, repairing existing rules
 * in place and creating only the missing direction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceProcess;
using NetFwTypeLib;
using ZenveVia.Common.Extensions;

namespace ZenveVia.Common.Tools
{
	public class FirewallUtils
	{
		public enum Protocol
		{
			Tcp,
			Udp
		}

		/// <summary>
		/// If the service is not installed, reading Status throws instead of returning false.
		/// </summary>
		public static bool IsServiceStarted()
		{
			using (var srv = new ServiceController("MpsSvc"))
			{
				return srv.Status == ServiceControllerStatus.Running;
			}
		}

		public static bool IsFirewallEnabled()
		{
			// If firewall service is not enabled no point in diggin deeper
			if (!IsServiceStarted())
			{
				return false;
			}

			using (var manager = GetFirewallManager())
			{
				// Only the current profile is read, so a firewall that is on in another profile
				// but off in the active one gives false.
				return manager.Instance.LocalPolicy.CurrentProfile.FirewallEnabled;
			}
		}

		public static bool ApplicationIsAddedByPath(string executablePath)
		{
			using (var policy = GetFirewallPolicy())
			{
				// Matches rules by ApplicationName, case-insensitively, whatever their name or
				// direction.
				return GetAddedAplicationsByPath(policy.Instance, executablePath).Any();
			}
		}

		public static int AddedApplicationCountByPath(string executablePath)
		{
			using (var policy = GetFirewallPolicy())
			{
				// Both directions are counted, so a path with only the pair of rules from one
				// AddApplication call gives 2.
				return GetAddedAplicationsByPath(policy.Instance, executablePath).Count();
			}
		}

		public static void AddApplication(string name, string executablePath)
		{
			if (!IsServiceStarted())
			{
				return;
			}

			// "Inbound" and "Outbound" should be considered separate rules: https://docs.microsoft.com/en-us/windows/win32/wfp/using-inbound-and-outbound-rules

			var inboundRuleMissing = true;
			// Each flag is cleared when a rule with this name already has that direction; any
			// direction still flagged after the loop gets a new rule.
			var outboundRuleMissing = true;

			using (var policy = GetFirewallPolicy())
			{
				// Every rule with this name is forced to enabled, allow, this executable and all
				// profiles, writing to the live rule only where a value differs.
				foreach (INetFwRule rule in GetAddedAplicationsByName(policy.Instance, name))
				{
					if (!rule.Enabled)
					{
						rule.Enabled = true;
					}

					if (!string.Equals(rule.ApplicationName, executablePath, StringComparison.OrdinalIgnoreCase))
					{
						rule.ApplicationName = executablePath;
					}

					if (rule.Profiles != int.MaxValue) // all existing and future profiles
					{
						rule.Profiles = int.MaxValue;
					}

					if (rule.Action != NET_FW_ACTION_.NET_FW_ACTION_ALLOW)
					{
						rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
					}

					// Rules with any other direction leave both flags unchanged.
					switch (rule.Direction)
					{
						case NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN:
							inboundRuleMissing = false;
							continue;
						case NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT:
							outboundRuleMissing = false;
							continue;
					}
				}

				if (inboundRuleMissing)
				{
					AddApplication(policy.Instance, name, executablePath, NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN);
				}

				if (outboundRuleMissing)
				{
					AddApplication(policy.Instance, name, executablePath, NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT);
				}
			}
		}

		public static void RemoveApplicationByName(string name)
		{
			if (!IsServiceStarted())
			{
				return;
			}

			using (var policy = GetFirewallPolicy())
			{
				// The count is taken before removing and Remove(name) is called once per matching
				// rule; an inbound and an outbound rule named "App" give count 2 and two calls.
				var count = policy.Instance.Rules
								  .OfType<INetFwRule>()
								  .Count(rule => rule.Name == name);

				for (int i = 0; i < count; i++)
				{
					policy.Instance.Rules.Remove(name);
				}
			}
		}

		public static void RemoveApplicationByPath(string executablePath)
		{
			if (!IsServiceStarted())
			{
				return;
			}

			using (var policy = GetFirewallPolicy())
			{
				// ToList takes a snapshot first, so the rules collection is not enumerated while
				// rules are removed from it.
				foreach (INetFwRule rule in GetAddedAplicationsByPath(policy.Instance, executablePath).ToList())
				{
					policy.Instance.Rules.Remove(rule.Name);
				}
			}
		}

		public static void AddPort(string name, int port, Protocol protocol)
		{
			if (!IsServiceStarted())
			{
				return;
			}

			using (var manager = GetFirewallManager())
			{
				// An open port with the same number and protocol under any name counts as present,
				// so nothing is added and its name is left as it is.
				if (PortIsAuthorized(manager.Instance, port, protocol))
				{
					return;
				}

				using (var openPort = new ComRAII<INetFwOpenPort>("HNetCfg.FwOpenPort"))
				{
					openPort.Instance.Name = name;
					openPort.Instance.Port = port;
					openPort.Instance.Protocol = protocol == Protocol.Tcp ? NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP : NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
					openPort.Instance.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
					openPort.Instance.Enabled = true;
					manager.Instance.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort.Instance);
				}
			}
		}

		public static void RemovePort(int port, Protocol protocol)
		{
			if (!IsServiceStarted())
			{
				return;
			}

			using (var manager = GetFirewallManager())
			{
				// Removal is keyed by port and protocol only; the name given to AddPort plays no
				// part.
				manager.Instance.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, protocol == Protocol.Tcp ? NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP : NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);
			}
		}

		private static ComRAII<INetFwMgr> GetFirewallManager()
		{
			return new ComRAII<INetFwMgr>("HNetCfg.FwMgr");
		}

		private static ComRAII<INetFwPolicy2> GetFirewallPolicy()
		{
			return new ComRAII<INetFwPolicy2>("HNetCfg.FwPolicy2");
		}

		[SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
		private static ComRAII<INetFwRule> GetFirewallRule(string name, string executablePath, NET_FW_RULE_DIRECTION_ direction)
		{
			// The object initializer sets properties on the new rule's Instance; the rule takes
			// effect only once the private AddApplication adds it to policy.Rules.
			return new ComRAII<INetFwRule>("HNetCfg.FWRule")
			{
				Instance =
				{
					Name = name,
					ApplicationName = executablePath,
					Direction = direction,
					// Enable addedRule
					Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW,
					Enabled = true
				}
			};
		}

		private static IEnumerable<INetFwRule> GetAddedAplicationsByPath(INetFwPolicy2 policy, string executablePath)
		{
			// The query is lazy and reads the COM collection only when enumerated, so callers
			// enumerate it while the policy wrapper is still alive.
			return policy.Rules
						 .OfType<INetFwRule>()
						 .Where(rule => string.Equals(rule.ApplicationName, executablePath, StringComparison.OrdinalIgnoreCase));
		}

		private static IEnumerable<INetFwRule> GetAddedAplicationsByName(INetFwPolicy2 policy, string name)
		{
			// Unlike the path match, the name comparison is exact and case-sensitive.
			return policy.Rules
						 .OfType<INetFwRule>()
						 .Where(rule => rule.Name == name);
		}

		private static void AddApplication(INetFwPolicy2 policy, string name, string executablePath, NET_FW_RULE_DIRECTION_ direction)
		{
			using (var addedRule = GetFirewallRule(name, executablePath, direction))
			{
				policy.Rules.Add(addedRule.Instance);
			}
		}

		private static bool PortIsAuthorized(INetFwMgr manager, int port, Protocol protocol)
		{
			// Same Tcp/Udp mapping that AddPort and RemovePort use.
			NET_FW_IP_PROTOCOL_ netFwIpProtocol = protocol == Protocol.Tcp ? NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP : NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
			return manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Cast<INetFwOpenPort>().Any(a => a.Port == port && a.Protocol == netFwIpProtocol);
		}
	}
}
