using System.IO;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Keeps a document's rendered streams as files in one folder (written from its callers,
	/// ReportingSettings.StoreTemporaryFilesOnDisk; declared nowhere in the tree). Reading a name never written gives null;
	/// disposing deletes the folder.
	/// </summary>
	internal sealed class DirectoryStreamBuffer : IStreamBuffer, System.IDisposable
	{
		private readonly DirectoryInfo _directory;

		public DirectoryStreamBuffer(DirectoryInfo directory)
		{
			_directory = directory;
		}

		private string PathOf(string name) => Path.Combine(_directory.FullName, Path.GetFileName(name));

		public Stream OpenRead(string name)
		{
			var path = PathOf(name);
			return File.Exists(path) ? File.OpenRead(path) : null;
		}

		public Stream OpenWrite(string name)
		{
			return File.Create(PathOf(name));
		}

		public void Dispose()
		{
			if (_directory.Exists)
				_directory.Delete(true);
		}
	}
}
