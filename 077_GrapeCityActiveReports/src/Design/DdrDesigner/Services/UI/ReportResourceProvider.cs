/*
 * Lists the files of one directory as report resources, each with its file name without extension
 * and its full path, optionally filtered by extension. The directory is the configured default
 * working directory when one exists. Otherwise it is the given URI's local path, falling back to
 * the process current directory.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class ReportResourceProvider : IReportResourceProvider
	{
		private const string DefaultWorkingDirectoryKey	= "DefaultWorkingDirectory";
		private readonly string _defaultCurrentDir;

		/// <summary>
		/// A configured directory that exists also becomes the process current directory, and it
		/// then overrides any URI passed to GetResources.
		/// </summary>
		public ReportResourceProvider()
		{
			var cfg= GlobalServices.Instance.EnsureConfigurationManager(null).Settings;
			var defaultDir= cfg[DefaultWorkingDirectoryKey];
			if (!string.IsNullOrEmpty(defaultDir))
			{
				if (Directory.Exists(defaultDir))
				{
					Directory.SetCurrentDirectory(defaultDir);
					_defaultCurrentDir = defaultDir;
				}
			}
		}

		public ICollection GetResources(params string[] extensions)
		{
			return this.GetResources(null, extensions);
		}

		public ICollection GetResources(Uri uri, params string[] extensions)
		{
			return SearchPath(uri, extensions ?? new string[0]);
		}
		
		private ICollection SearchPath(Uri uri, string[] exts)
		{
			DirectoryInfo di = new DirectoryInfo(_defaultCurrentDir??(uri!=null? uri.LocalPath:Environment.CurrentDirectory));
			if(!di.Exists)
			{
				di = new DirectoryInfo(Environment.CurrentDirectory); 
			}

			FileInfo[] files = di.GetFiles();

			// Matching uses FileInfo.Extension, so entries need the leading dot, as in ".txt"; an
			// empty list accepts every file.
			var extensions = new HybridDictionary(exts.Length, true); // case-insensitive dict
			foreach (var e in exts)
				extensions[e] = e;

			ArrayList resources = new ArrayList();
			foreach(FileInfo fi in files)
			{
				if (extensions.Count <= 0 || extensions[fi.Extension] != null)
				{
					string file = Path.GetFileNameWithoutExtension(fi.Name);
					resources.Add(new ReportResource(file, fi.FullName));
				}
			}

			return resources.ToArray();
		}
	}

	internal sealed class ReportResource : IReportResource
	{
		private string	_name	= string.Empty;
		private string	_path	= string.Empty;

		public ReportResource(string name, string path)
		{
			_name = name;
			_path = path;
		}

		public string Name
		{
			get { return _name; }
		}

		public string Path
		{
			get { return _path; }
		}
	}
}
