/*
 * Maps a "file:" path to a file under a root folder and opens it read-only. An empty root means
 * the web application's root, or an empty string outside hosting; a relative root is joined to
 * that root, and an absolute one is kept.
 */
namespace GrapeCity.ActiveReports.Web.Internal
{
	using System.IO;
	using System.Web.Hosting;

	internal class FileResource : ResourceLocator2
	{
		private readonly string _rootFolder;

		/// <summary>
		/// Encoded "%2F" becomes a slash before joining.
		/// </summary>
		public string FullPath => Path.Combine(_rootFolder, CleanPath.Replace("%2F", "/"));

		public override string FileName => Path.GetFileName(FullPath);

		public override string FolderName => Path.GetDirectoryName(FullPath);

		public FileResource(string fileName, string rootFolder)
			: base("file:", fileName)
		{
			_rootFolder = rootFolder;
			if (string.IsNullOrEmpty(_rootFolder))
			{
				_rootFolder = HostingEnvironment.MapPath("~") ?? "";
			}
			else
			{
                _rootFolder = (Path.IsPathRooted(_rootFolder) ? _rootFolder : Path.Combine(HostingEnvironment.MapPath("~") ?? "", _rootFolder));
			}
		}

		public override Stream GetStream()
		{
			return File.Open(FullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public bool IsFileExist()
		{
			return File.Exists(FullPath);
		}
	}
}
