/*
 * Lists the files in a single directory as name and full-path resources, with an optional filter
 * on file extension. The constructor reads a default working directory from configuration,
 * preferring the newer key over the legacy one. When that directory exists, it becomes the process
 * current directory and the one always searched.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportResource : IReportResource
	{
		public ReportResource(string name, string path)
		{
			this._name = name;
			this._path = path;
		}

		#region IReportResource Members

		public string Name
		{
			get { return this._name; }
		}

		public string Path
		{
			get { return this._path; }
		}

		#endregion

		/// <summary>
		/// These defaults are always overwritten by the constructor.
		/// </summary>
		private string _name = string.Empty;
		private string _path = string.Empty;
	}

	internal sealed class ReportResourceProvider : IReportResourceProvider
	{
		private const string LegacyDefaultWorkingDirectoryKey = "DefaultWorkingDirectory";
		private const string NewDefaultWorkingDirectoryKey = "Designer.DefaultWorkingDirectory";

		private readonly string? _defaultCurrentDir;

		public ReportResourceProvider()
		{
			var cfgMgr = GlobalServices.Instance.EnsureConfigurationManager();
			var defaultCurrentDir = !string.IsNullOrEmpty(cfgMgr.Settings[Win.Internal.ReportResourceProvider.NewDefaultWorkingDirectoryKey])
				? cfgMgr.Settings[Win.Internal.ReportResourceProvider.NewDefaultWorkingDirectoryKey]
				: !string.IsNullOrEmpty(cfgMgr.Settings[Win.Internal.ReportResourceProvider.LegacyDefaultWorkingDirectoryKey])
				? cfgMgr.Settings[Win.Internal.ReportResourceProvider.LegacyDefaultWorkingDirectoryKey]
				: string.Empty;

			// Only an existing directory is used. Setting it as the process current directory
			// affects every relative path in the process, not only this provider.
			if (!string.IsNullOrEmpty(defaultCurrentDir) && Directory.Exists(defaultCurrentDir))
			{
				Directory.SetCurrentDirectory(defaultCurrentDir);
				this._defaultCurrentDir = defaultCurrentDir;
			}
		}

		public ICollection GetResources(params string[] fileExtensionFilter)
		{
			return this.GetResources(null, fileExtensionFilter);
		}

		public ICollection GetResources(Uri? baseUri, params string[] fileExtensionFilter)
		{
			fileExtensionFilter = fileExtensionFilter ?? Array.Empty<string>();
			return this.SearchPath(baseUri, fileExtensionFilter);
		}

		private ICollection SearchPath(Uri? baseUri, string[] includedExtensions)
		{
			// Search precedence is the configured directory, then baseUri's local path, then the
			// current directory. A nonexistent choice falls back to the current directory.
			DirectoryInfo directory = new DirectoryInfo(this._defaultCurrentDir ?? (baseUri?.LocalPath) ?? Environment.CurrentDirectory);
			if (!directory.Exists)
				directory = new DirectoryInfo(Environment.CurrentDirectory);
			FileInfo[] files = directory.GetFiles();
			// The dictionary is case-insensitive and matched against FileInfo.Extension, so
			// filters need the leading dot. For example, ".PNG" matches "logo.png".
			HybridDictionary hybridDictionary = new HybridDictionary(includedExtensions.Length, true);
			foreach (string str in includedExtensions)
			{
				hybridDictionary[str] = str;
			}
			ArrayList arrayList = new ArrayList();
			foreach (FileInfo file in files)
			{
				// An empty filter accepts every file. Only top-level files are listed, not
				// subdirectories.
				if (hybridDictionary.Count <= 0 || hybridDictionary[file.Extension] != null)
				{
					// The extension is dropped, so "a.png" and "a.jpg" both produce resources
					// named "a".
					string name = Path.GetFileNameWithoutExtension(file.Name);
					arrayList.Add(new ReportResource(name, file.FullName));
				}
			}
			return (ICollection)arrayList.ToArray();
		}
	}
}
