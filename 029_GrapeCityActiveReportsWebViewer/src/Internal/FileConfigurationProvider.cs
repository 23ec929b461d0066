/*
 * Reads an XML configuration file into a string and exposes it as Content. The constructor picks
 * the path: a null or empty argument means the default file name, and if that file loads nothing a
 * fallback name is tried. A relative path is resolved against the entry directory, which is the
 * hosting root if there is one, otherwise the entry assembly's folder. The file is read under a
 * read-permission assertion and parsed with DTDs prohibited. If path resolution throws, Content
 * stays empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Xml;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class FileConfigurationProvider : GrapeCity.ActiveReports.Configuration.IConfigurationProvider
	{
		private string _content;

		/// <summary>
		/// The default configuration file name
		/// </summary>
		private const string DefaultConfigFileName = "ActiveReports.config";

		/// <summary>
		/// The configuration fallback for backward compatibility
		/// </summary>
		private const string FallBackConfigFileName = "GrapeCity.ActiveReports.config";

		/// <summary>
		/// Initializes a new instance of the <see cref="FileConfigurationProvider" /> class.
		/// </summary>
		/// <param name="customConfigFilePath">The custom config file path.</param>
		public FileConfigurationProvider(string? customConfigFilePath)
		{
			this._content = string.Empty;
			string? configurationFilePath = customConfigFilePath;
			// Set only for the default name; it allows the fallback file and a load that tolerates
			// missing files.
			bool isDefault = false;
			if (string.IsNullOrEmpty(configurationFilePath))
			{
				configurationFilePath = DefaultConfigFileName;
				isDefault = true;
			}

			try
			{
				if (!Path.IsPathRooted(configurationFilePath))
				{
					// If GetEntryDirectory returns empty, Path.Combine returns the name unchanged,
					// so it resolves against the process's current directory.
					configurationFilePath = Path.Combine(GetEntryDirectory(), configurationFilePath);
				}
			}
			catch (Exception)
			{
				Trace.TraceWarning("Unable to find file '" + configurationFilePath + "'");
				// Returns before ConfigPath is assigned, so ConfigPath stays null and Content
				// stays empty.
				return;
			}

			this.ConfigPath = configurationFilePath;
			AssertionHelper.ExecuteWithAssert(
				new FileIOPermission(FileIOPermissionAccess.Read,
					System.Security.AccessControl.AccessControlActions.View, configurationFilePath),
				_ =>
				{
					string result = string.Empty;
					if (isDefault)
					{
						// TryLoadConfiguration returns empty for a missing file, and that empty
						// result is what triggers the fallback below.
						result = TryLoadConfiguration(configurationFilePath);
						if (string.IsNullOrEmpty(result))
						{
							configurationFilePath = Path.Combine(GetEntryDirectory(), FallBackConfigFileName);
							result = TryLoadConfiguration(configurationFilePath);
						}
					}
					else
					{
						// A custom path goes straight to LoadConfiguration, without
						// TryLoadConfiguration's existence check or exception handling.
						result = LoadConfiguration(configurationFilePath);
					}
					this._content = result;
				});
		}

		private static string TryLoadConfiguration(string configurationFilePath)
		{
			if (!File.Exists(configurationFilePath))
			{
				return string.Empty;
			}

			try
			{
				return LoadConfiguration(configurationFilePath);
			}
			catch (FileNotFoundException)
			{
				Trace.TraceError("Unable to find file '" + configurationFilePath + "'");
			}
			catch (System.Security.SecurityException exception)
			{
				Trace.TraceError(string.Format("Unable to load configuration file '{0}'.  Error message: {1}", configurationFilePath, exception));
			}
			// Only file-not-found and security errors are caught here; XML parse errors from
			// LoadConfiguration still propagate.
			return string.Empty;
		}

		private static string LoadConfiguration(string configurationFilePath)
		{
			Trace.TraceInformation("Loading configuration file '" + configurationFilePath + "'");
			var readerSettings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit
			};
			using var xmlReader = XmlReader.Create(configurationFilePath, readerSettings);
			var xmlDocument = new XmlDocument();
			xmlDocument.Load(xmlReader);
			Trace.TraceInformation("Loading complete for configuration file '" + configurationFilePath + "'");
			// The parsed document is serialized again, so the returned text can differ in
			// formatting from the file on disk.
			return xmlDocument.OuterXml;
		}

		private static string GetEntryDirectory()
		{
			string? entryDirectory = string.Empty;
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				try
				{
					// HostingEnvironment might not be available
					entryDirectory = System.Web.Hosting.HostingEnvironment.MapPath("/");

					// The hosting root is tried first; the entry assembly's directory is used only
					// when the root is null or empty.
					if (string.IsNullOrEmpty(entryDirectory))
					{
						// fail over - where is our running exe
						Assembly entryAssembly = Assembly.GetEntryAssembly();
						if (entryAssembly != null)
						{
							entryDirectory = Path.GetDirectoryName(entryAssembly.Location);
						}
					}

					entryDirectory = entryDirectory ?? string.Empty;
				}
				catch (ArgumentException)
				{
					entryDirectory = string.Empty;
				}
				catch (System.Security.SecurityException)
				{
					entryDirectory = string.Empty;
				}
			});
			// Always returns a non-null string, with empty meaning no directory was found.
			return entryDirectory ?? string.Empty;
		}

		/// <summary>
		/// Gets the text that represents the configuration file.
		/// </summary>
		/// <returns>A <see cref="T:System.String" />, the text that represents the configuration file.</returns>
		public string Content => this._content;

		/// <summary>
		/// Gets or sets the configuration path.
		/// </summary>
		/// <value>The configuration path.</value>
		public string ConfigPath
		{
			get => this._configPath;
			set => this._configPath = value;
		}

		private string _configPath;
	}
}
