/*
 * Base for report locators: subclasses supply the file name, folder name and stream, while
 * CleanPath strips their prefix.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System;
	using System.IO;

	internal abstract class ResourceLocator2
	{
		private readonly string _prefix;

		private readonly string _path;

		public abstract string FileName { get; }

		public abstract string FolderName { get; }

		public abstract Stream GetStream();

		public string CleanPath
		{
			get
			{
				// Without the prefix the path comes back untrimmed; with it, "file:
				// /Reports/a.rdlx" gives "Reports/a.rdlx".
				if (!_path.StartsWith(_prefix, StringComparison.InvariantCultureIgnoreCase))
				{
					return _path;
				}
				return _path.Substring(_prefix.Length).Trim(' ', '/', '\\');
			}
		}

		protected ResourceLocator2(string prefix, string path)
		{
			_prefix = prefix;
			_path = path;
		}
	}
}
