/*
 * Loads a report assembly into its own application domain rooted at that assembly's folder, runs
 * the named report there through a ReportRunner proxy, and unloads the domain afterwards whether
 * or not the run succeeded.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace PreviewGenerator
{
	public static class ExportToRdf
	{
		public static void Export(string assemblyPath, string reportName)
		{
			var assemblyDirectory = Path.GetDirectoryName(assemblyPath);
			var configPath = assemblyPath + ".config";

			// The report's own .config file is used when it sits beside the assembly; otherwise
			// the new domain inherits the host's configuration file.
			var setup = new AppDomainSetup
			{
				ApplicationBase = assemblyDirectory,
				PrivateBinPath = assemblyDirectory,
				ConfigurationFile = File.Exists(configPath) ? configPath : AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
			};

			var domain = AppDomain.CreateDomain(
				"ReportPreviewGenerator",
				new Evidence(AppDomain.CurrentDomain.Evidence),
				setup,
				new PermissionSet(PermissionState.Unrestricted),
				Array.Empty<StrongName>());

			try
			{
				var runnerPath = Assembly.GetExecutingAssembly().Location;
				var runner = (ReportRunner)domain.CreateInstanceFromAndUnwrap(runnerPath, typeof(ReportRunner).FullName);
				runner.RunAndSave(assemblyPath, reportName);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}
	}
}
