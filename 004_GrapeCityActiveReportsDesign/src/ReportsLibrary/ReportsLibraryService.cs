using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	/// <summary>
	/// Represents the library of report parts.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportsLibraryService : IReportsLibraryService
	{
		private readonly ReportLibrary _library;
		private readonly Action<Exception> _exceptionHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportsLibraryService"/> class.
		/// </summary>
		/// <param name="exceptionHandler">A callback to handle exceptions that occurs while loading report parts.</param>
		/// <example>
		/// <code language="csharp">
		/// // Creates a library and handles the exception by dislaying a message.
		/// var reportsLibrary = new ReportsLibraryService(ex => MessageBox.Show("Failed to load reports.", ex.Message));
		/// </code>
		/// </example>
		public ReportsLibraryService(Action<Exception> exceptionHandler = null)
		{
			// Substituting a no-op handler lets loading code call the handler without checking it
			// for null.
			_exceptionHandler =  exceptionHandler ?? (_ => { });
			_library = new ReportLibrary();
		}

		internal ReportLibrary Library => _library;

		/// <summary>
		/// Gest the default path that might be used as report parts library folder.
		/// </summary>
		/// <value>The default reports path.</value>
		public static string DefaultReportsPath => 
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ActiveReports Library");

		void IReportsLibraryService.LoadReport(string reportPath)
		{
			// Only absolute file URIs naming an existing file are loaded; anything else is ignored
			// without an error.
			if (!Uri.TryCreate(reportPath, UriKind.Absolute, out var uri))
				return;
			if (uri.Scheme != Uri.UriSchemeFile)
				return;
			if(!File.Exists(uri.LocalPath))
				return;
			LoadFromFile(new FileInfo(uri.LocalPath));
		}

		internal void LoadFromFile(FileInfo file)
		{
			try
			{
				// Only .rdl and .rdlx files are added here, so an .rpx file passed in is skipped
				// silently.
				if (IsRdlxReport(file.Extension))
					AddReport(new PageReport(file), file.Name);
			}
			catch (Exception ex)
			{
				// Any load failure goes to the handler instead of propagating, so one broken file
				// does not stop a folder scan.
				_exceptionHandler(ex);
			}
		}

		internal void AddReport(PageReport report, string name)
		{
			_library.AddReport(report, name);
		}

		void IReportsLibraryService.Clear()
		{
			_library.Clear();
		}

		void IReportsLibraryService.LoadFromFolder(string path)
		{
			if (!Directory.Exists(path))
				return;
			LoadFromFolder(new DirectoryInfo(path));
		}

		private void LoadFromFolder(DirectoryInfo dirInfo)
		{
			if (!dirInfo.Exists)
				return;

			FileInfo[] fileInfos;
			try
			{
				// An unreadable folder is skipped, and so are its subfolders, because the method
				// returns before recursing.
				fileInfos = dirInfo.GetFiles();
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}
			foreach (var file in fileInfos.Where(f=>IsRdlxReport(f.Extension) || f.Extension.Equals(".rpx", StringComparison.InvariantCultureIgnoreCase))) 
			{
				try
				{
					LoadFromFile(file);
				}
				catch(UnauthorizedAccessException)
				{
					// Returning here also skips the remaining files and all subfolders of this
					// folder.
					return;
				}
			}

			// Recursion covers the whole subtree; GetDirectories is outside any try, so its
			// exceptions reach the caller.
			foreach (DirectoryInfo subDirInfo in dirInfo.GetDirectories())
			{
				LoadFromFolder(subDirInfo);
			}
		}

		internal static bool IsRdlxReport(string fileName)
		{
			// Takes a full file name or a bare extension such as ".rdlx", because
			// Path.GetExtension returns ".rdlx" for either.
			return new[] { ".rdl", ".rdlx" }.Contains(Path.GetExtension(fileName), StringComparer.InvariantCultureIgnoreCase);
		}
	}
}
