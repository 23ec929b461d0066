/*
 * Opens named files as streams and reports whether a name exists.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal interface IFileStore
	{
		Stream GetFileData(string fileName);
		bool FileExists(string fileName);
	}
}
