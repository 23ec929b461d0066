/*
 * Locates a reporting configuration file and exposes its XML text through Content. The static
 * constructor searches once per application domain for ActiveReports.config. Only if no such file
 * exists does it search for GrapeCity.ActiveReports.config, and it stores the first hit or an
 * empty string. Each instance then reads that shared path, resolving a relative path against the
 * current directory, and loads the file under a read-permission assert. A missing file, malformed
 * XML and the exceptions caught here leave Content as an empty string.
 */
using GrapeCity.ActiveReports.Internal;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	public class DefaultConfigurationProvider : IConfigurationProvider
	{
		private const string ConfigFileName = "ActiveReports.config";

		private const string ConfigFileNameFallBack = "GrapeCity.ActiveReports.config";

		internal const string SystemWebFullName = "System.Web,Version=4.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a";

		private static string _configFilePath;

		private string _reportingConfigurationXml = string.Empty;

		public string ConfigPath => _configFilePath;

		static DefaultConfigurationProvider()
		{
			_configFilePath = string.Empty;
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				_configFilePath = GetConfigFilePath(ConfigFileName);
				// GetConfigFilePath returns an empty string when nothing is found, and File.Exists
				// is false for it, so the fallback name is then searched.
				_configFilePath = !File.Exists(_configFilePath) ? GetConfigFilePath(ConfigFileNameFallBack) : _configFilePath;
			});
		}

		public DefaultConfigurationProvider()
		{
			// No file was found at type initialization, so Content keeps the empty string from the
			// field initializer.
			if (string.IsNullOrEmpty(_configFilePath))
			{
				return;
			}

			var configFile = _configFilePath;
			try
			{
				if (!Path.IsPathRooted(configFile))
				{
					configFile = Path.Combine(Directory.GetCurrentDirectory(), _configFilePath);
				}
			}
			catch (Exception)
			{
				return;
			}

			AssertionHelper.ExecuteWithAssert(
				new FileIOPermission(FileIOPermissionAccess.Read, configFile),
				_ => _reportingConfigurationXml = LoadConfigFile(configFile));
		}

		private static string LoadConfigFile(string configFile)
		{
			try
			{
				if (!File.Exists(configFile))
				{
					return string.Empty;
				}
				var doc = new XmlDocument();

				// With DtdProcessing.Prohibit, a document containing a DTD fails with
				// XmlException, which is caught below. A loaded file is returned as the
				// reserialized OuterXml rather than its raw text.
				using (var reader = XmlReader.Create(configFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				{
					doc.Load(reader);
				}
				return doc.OuterXml;
			}
			catch (XmlException)
			{
				// ignore error
			}
			catch (System.Security.SecurityException)
			{
				// ignore error
			}
			// Reached only after one of the two caught exceptions; other exception types, such as
			// I/O errors, are not caught in this method.
			return string.Empty;
		}

		private static string GetConfigFilePath(string configName)
		{
			try
			{
				// Candidate directories are tried in order: the web application path, then the
				// folders of the entry, calling and executing assemblies, then the install folder
				// from the registry. The first folder that contains the file wins. Example: a
				// console app with the file beside its executable stops at the entry-assembly
				// step.
				var configPath = GetConfigPath(GetMapPath(), configName);
				if (configPath == null || !File.Exists(configPath))
				{
					// GetEntryAssembly can return null, which GetConfigPath turns into null so
					// that the next candidate is tried.
					configPath = GetConfigPath(Assembly.GetEntryAssembly(), configName);
				}
				if (configPath == null || !File.Exists(configPath))
				{
					configPath = GetConfigPath(Assembly.GetCallingAssembly(), configName);
				}
				if (configPath == null || !File.Exists(configPath))
				{
					configPath = GetConfigPath(Assembly.GetExecutingAssembly(), configName);
				}
				if (configPath == null || !File.Exists(configPath))
				{
					configPath = GetInstallDirConfig(configName);
				}
				if (configPath == null || !File.Exists(configPath))
				{
					return string.Empty;
				}
				return configPath;
			}
			catch (ArgumentException)
			{
				// An ArgumentException from building a path, such as invalid path characters, is
				// treated the same as finding no file.
				return string.Empty;
			}
			catch (System.Security.SecurityException)
			{
				return string.Empty;
			}
		}

		private static string GetConfigPath(Assembly assembly, string configName)
		{
			return assembly != null ? GetConfigPath(Path.GetDirectoryName(assembly.Location), configName) : null;
		}

		private static string GetInstallDirConfig(string configName)
		{
			return GetConfigPath(GetArDir("InstallDir"), configName);
		}

		private static string GetArDir(string regKey)
		{
			RegistryKey registryKey = null;

			// The registry is read only on Windows NT platforms; elsewhere the method returns
			// null.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				// The native key is tried first and the Wow6432Node view second; a value that is
				// missing or is not a string gives null.
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + ProductInfo.ActiveReportsKey) ??
					Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\" + ProductInfo.ActiveReportsKey);
			}

			return registryKey?.GetValue(regKey) as string;
		}

		private static string GetConfigPath(string directory, string name)
		{
			return directory != null ? Path.Combine(directory, name) : null;
		}

		private static string GetMapPath()
		{
			Assembly assembly = null;
			try
			{
				var appDomain = AppDomain.CurrentDomain.GetAssemblies();
				for (var i = 0; i < appDomain.Length; i++)
				{
					var item = appDomain[i];
					// Spaces are removed from each loaded assembly's full name before the
					// case-insensitive comparison, which is why the constant is written without
					// spaces.
					if (item != null && item.FullName != null && SystemWebFullName.Equals(item.FullName.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase))
					{
						assembly = item;
						break;
					}
				}
			}
			catch (Exception)
			{
				return null;
			}

			if (assembly == null)
			{
				return null;
			}
			
			// System.Web is reached only through reflection, so the method returns null rather
			// than failing when that assembly is not loaded or there is no current HttpContext.
			var httpContext = assembly.GetType("System.Web.HttpContext");
			if (httpContext == null)
			{
				return null;
			}

			try
			{
				var httpCurrent = httpContext.GetProperty("Current").GetValue(null, null);
				if (httpCurrent == null)
				{
					return null;
				}
				var httpServer = httpCurrent.GetType().GetProperty("Server").GetValue(httpCurrent, null);
				if (httpServer == null)
				{
					return null;
				}
				// MapPath is invoked with a null argument and its result is used as the directory
				// to search; a result that is not a string becomes null.
				return httpServer.GetType().InvokeMember("MapPath", BindingFlags.InvokeMethod, null, httpServer, new object[] { null }) as string;
			}
			catch (System.Security.SecurityException)
			{
				return null;
			}
		}

		public string Content => _reportingConfigurationXml;

		[Serializable]
		private sealed class ConfigurationProviderHolder
		{
			public static readonly ConfigurationProviderHolder Instance = new ConfigurationProviderHolder();
		}
	}
}
