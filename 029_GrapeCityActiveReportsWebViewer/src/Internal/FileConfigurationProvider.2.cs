/*
 * Finds the ActiveReports XML configuration and loads it as a string. The constructor makes a
 * relative or missing path absolute, using the hosting root or the entry assembly's folder, and
 * records it in ConfigPath. It then reads the file under a read-permission assert and keeps the
 * serialized XML in Content. With no path given, it tries ActiveReports.config first, then
 * GrapeCity.ActiveReports.config in the same folder.
 */
using GrapeCity.ActiveReports.Configuration;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Web.Hosting;
using System.Xml;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Represents the report viewer configuration.
	/// </summary>
	internal class FileConfigurationProvider : IConfigurationProvider
	{

		/// <summary>
		/// Stays empty when the path cannot be resolved or when neither default file yields
		/// content.
		/// </summary>
		private string _content = string.Empty;
		private const string DefaultConfigFileName = "ActiveReports.config";
		private const string FallBackConfigFileName = "GrapeCity.ActiveReports.config";
		private string _configPath;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileConfigurationProvider"/> class. 
		/// </summary>
		/// <param name="customConfigFilePath">Name of the config file</param>
		public FileConfigurationProvider(string customConfigFilePath)
		{
			var configFilePath = customConfigFilePath;
			var isDefault = false;

			// Null or empty, as in the default field of ReportingSettings, picks the default name
			// and enables the fallback name.
			if (string.IsNullOrEmpty(configFilePath))
			{
				configFilePath = DefaultConfigFileName;
				isDefault = true;
			}

			try
			{
				if (!Path.IsPathRooted(configFilePath))
				{
					configFilePath = Path.Combine(GetMapPathForCurrentExecutingAssembly(), configFilePath);
				}
			}
			catch (Exception)
			{
				// Returning here leaves ConfigPath null and Content empty.
				Trace.TraceWarning(string.Concat("Unable to find file '", configFilePath, "'"));
				return;
			}

			ConfigPath = configFilePath;
			AssertionHelper.ExecuteWithAssert(
				new FileIOPermission(FileIOPermissionAccess.Read, configFilePath),
				_ =>
				{
					string content;
					if (isDefault)
					{
						// GetConfigFileContents turns a missing file into an empty string rather
						// than an exception, which is what lets the fallback name be tried.
						content = GetConfigFileContents(configFilePath);
						if (string.IsNullOrEmpty(content))
						{
							configFilePath = Path.Combine(GetMapPathForCurrentExecutingAssembly(), FallBackConfigFileName);
							content = GetConfigFileContents(configFilePath);
						}
					}
					else
					{
						// An explicit path is read without an existence check, so a missing or
						// malformed file surfaces as an exception from GetContent.
						content = GetContent(configFilePath);
					}

					_content = content;
				});
		}

		private static string GetConfigFileContents(string configFilePath)
		{
			if (!File.Exists(configFilePath))
			{
				return String.Empty;
			}

			try
			{
				return GetContent(configFilePath);
			}
			catch (FileNotFoundException)
			{
				Trace.TraceError("Unable to find file '" + configFilePath + "'");
			}
			catch (SecurityException ex)
			{
				Trace.TraceError(string.Format("Unable to load configuration file '{0}'.  Error message: {1}", configFilePath, ex));
			}

			return String.Empty;
		}


		private static string GetContent(string configFilePath)
		{
			Trace.TraceInformation("Loading configuration file '" + configFilePath + "'");
			// With DTD processing prohibited, a file containing a DOCTYPE fails to load. The
			// result is the parsed document's OuterXml, not the raw file text.
			var settings = new XmlReaderSettings()
			{
				DtdProcessing = DtdProcessing.Prohibit
			};
			using (var reader = XmlReader.Create(configFilePath, settings))
			{
				var doc = new XmlDocument();
				doc.Load(reader);
				Trace.TraceInformation("Loading complete for configuration file '" + configFilePath + "'");
				return doc.OuterXml;
			}
		}

		private static string GetMapPathForCurrentExecutingAssembly()
		{
			var entryDirectory = string.Empty;
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				try
				{
					//Try to work with different ways of integration (ASP.NET web pages)
					while (true)
					{
						// The loop body runs once. Its breaks stop at the first probe that yields
						// a folder, trying the hosting root before the entry assembly's directory.
						entryDirectory = HostingEnvironment.MapPath("/");

						if (!string.IsNullOrEmpty(entryDirectory))
						{
							break;
						}

						var assembly = Assembly.GetEntryAssembly();

						if (assembly != null)
						{
							entryDirectory = Path.GetDirectoryName(assembly.Location);

							break;
						}

						break;
					}

					// A null directory or a caught exception ends as an empty string, so
					// Path.Combine leaves the file name relative to the current directory.
					entryDirectory = entryDirectory ?? string.Empty;
				}
				catch (ArgumentException)
				{
					entryDirectory = string.Empty;
				}
				catch (SecurityException)
				{
					entryDirectory = string.Empty;
				}
			});

			return entryDirectory;
		}

		/// <summary>
		/// Gets the content of xml.
		/// </summary>
		public string Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Gets the path to the configuration file
		/// </summary>
		public string ConfigPath 
		{
			get { return _configPath; }
			set { _configPath = value; }
		}
	}
}
