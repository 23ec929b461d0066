/*
 * Routes file reads, writes and existence checks through IFileSystem so callers can swap the
 * implementation, while FileSystem passes each call straight to System.IO.
 */
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Design
{
	public interface IFileSystem
	{
		void WriteAllLines(string fileName, IEnumerable<string> data);
		void WriteAllText(string fileName, string data);
		bool DirectoryExists(string projectDir);
		bool FileExists(string fileName);
		string[] ReadAllLines(string fileName);
	}

	public class FileSystem : IFileSystem
	{
		public void WriteAllLines(string fileName, IEnumerable<string> data) => File.WriteAllLines(fileName, data);

		public void WriteAllText(string fileName, string data) => File.WriteAllText(fileName, data);

		/// <summary>
		/// Checks existence through DirectoryInfo, so a missing directory yields false.
		/// </summary>
		public bool DirectoryExists(string projectDir) => new DirectoryInfo(projectDir).Exists;

		public bool FileExists(string fileName) => File.Exists(fileName);

		public string[] ReadAllLines(string fileName) => File.ReadAllLines(fileName);
	}
}
