/*
 * Lists the files in a single directory as ReportResource items, optionally filtered by extension.
 * The constructor reads the DefaultWorkingDirectory setting; when that directory exists it becomes
 * the process's current directory and overrides any base URI in every later search.
 */
using System;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;
using System.Collections;
using System.IO;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class ReportResourceProvider : IReportResourceProvider
	{
		private const string DefaultWorkingDirectoryKey = "DefaultWorkingDirectory";

		public ReportResourceProvider()
		{
			string defaultDir = GlobalServices.Instance.EnsureConfigurationManager(null).Settings[DefaultWorkingDirectoryKey];
			if (!string.IsNullOrEmpty(defaultDir))
			{
				if (Directory.Exists(defaultDir))
				{
					Directory.SetCurrentDirectory(defaultDir);
					_defaultCurrentDir = defaultDir;
				}
			}
		}

		private readonly string _defaultCurrentDir;

		public ICollection GetResources(params string[] extensions)
		{
			return GetResources(null, extensions);
		}

		public ICollection GetResources(Uri baseUri, params string[] extensions)
		{
			return SearchPath(baseUri, extensions ?? new string[] { });
		}

		private ICollection SearchPath(Uri baseUri, string[] extensions)
		{
			// Choice order: the configured directory, else the base URI's local path, else the
			// current directory; a missing directory falls back to the current one. Only files
			// directly in it are listed.
			DirectoryInfo currentDir = new DirectoryInfo(_defaultCurrentDir ?? (baseUri != null ? baseUri.LocalPath : Environment.CurrentDirectory));
			if (!currentDir.Exists)
				currentDir = new DirectoryInfo(Environment.CurrentDirectory);
			FileInfo[] allFiles = currentDir.GetFiles();
			// Keys compare case-insensitively and must include the dot, as FileInfo.Extension
			// does: ".txt" matches "A.TXT". An empty list lets every file through.
			HybridDictionary fileExtensions = new HybridDictionary(extensions.Length, true);
			foreach (string extension in extensions)
				fileExtensions[extension] = extension;
			ArrayList resultCollection = new ArrayList();
			foreach (FileInfo file in allFiles)
			{
				if (fileExtensions.Count > 0 && fileExtensions[file.Extension] == null)
					continue;
				string reportName = Path.GetFileNameWithoutExtension(file.Name);
				resultCollection.Add(new ReportResource(reportName, file.FullName));
			}
			return resultCollection.ToArray();
		}
	}
}
