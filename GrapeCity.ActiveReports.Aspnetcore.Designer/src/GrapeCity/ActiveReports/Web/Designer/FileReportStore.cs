using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// The designer's report store on a folder: lists the report files under it, reads one and saves one (declared
	/// nowhere: written from DesignerSettings.UseFileStore, which builds it from the root folder and the search depth,
	/// and from the IReportStore it is handed as). A report's id is its path under the root with '/' separators; its
	/// type follows its extension.
	/// </summary>
	public class FileReportStore : IReportStore
	{
		private const string TemporaryPrefix = "~$";

		private readonly DirectoryInfo _rootDirectory;
		private readonly bool _topDirOnly;

		public FileReportStore(DirectoryInfo rootDirectory, bool useTopDirectoryOnly = true)
		{
			_rootDirectory = rootDirectory ?? throw new ArgumentNullException(nameof(rootDirectory));
			_topDirOnly = useTopDirectoryOnly;
		}

		public ReportDescriptor GetReportDescriptor(string reportId)
			=> new ReportDescriptor(GetReportType(GetExistingFile(reportId).Name).Value);

		public Stream LoadReport(string reportId) => GetExistingFile(reportId).OpenRead();

		/// <summary>
		/// Writes the report under its id, with the type's extension added when the id has none; a temporary report (for
		/// preview) gets a fresh name that ListReports leaves out. Returns the id it was saved under.
		/// </summary>
		public string SaveReport(ReportType reportType, string reportId, Stream reportData, SaveSettings settings = SaveSettings.None)
		{
			var extension = GetExtension(reportType);
			var id = (settings & SaveSettings.IsTemporary) != 0
				? TemporaryPrefix + Guid.NewGuid().ToString("N") + extension
				: GetReportType(reportId ?? string.Empty) == null ? reportId + extension : reportId;
			var file = GetFile(id);
			file.Directory.Create();
			using (var output = file.Create())
				reportData.CopyTo(output);
			return id;
		}

		public string UpdateReport(ReportType reportType, string reportId, Stream reportData)
		{
			var file = GetExistingFile(reportId);
			using (var output = file.Create())
				reportData.CopyTo(output);
			return reportId;
		}

		public ReportInfo[] ListReports()
		{
			if (!_rootDirectory.Exists)
				return new ReportInfo[0];
			return _rootDirectory.EnumerateFiles("*", _topDirOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories)
				// Master reports are the designer's resources, not its reports: its report list takes RDLX and RPX only.
				.Where(file => !file.Name.StartsWith(TemporaryPrefix) && GetReportType(file.Name) is ReportType type && type != ReportType.RdlxMaster)
				.Select(file => new ReportInfo
				{
					Id = PathValidator.GetRelativePath(_rootDirectory.FullName, file.FullName).Replace('\\', '/'),
					Name = Path.GetFileNameWithoutExtension(file.Name),
					ReportType = GetReportType(file.Name).Value
				})
				.OrderBy(info => info.Id, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		public void DeleteReport(string reportId) => GetExistingFile(reportId).Delete();

		/// <summary>
		/// The file of an id under the root; an id that leads outside the root, or no file name, is refused.
		/// </summary>
		private FileInfo GetFile(string reportId)
		{
			if (PathValidator.ValidatePath(_rootDirectory.FullName, reportId, out var path) != PathValidator.ValidationResult.Ok)
				throw new ReportNotFoundException(reportId);
			return new FileInfo(path);
		}

		private FileInfo GetExistingFile(string reportId)
		{
			var file = GetFile(reportId);
			if (!file.Exists || GetReportType(file.Name) == null)
				throw new ReportNotFoundException(reportId);
			return file;
		}

		private static ReportType? GetReportType(string fileName)
		{
			var name = fileName.ToLowerInvariant();
			if (name.EndsWith(".rdlx-master")) return ReportType.RdlxMaster;
			if (name.EndsWith(".rdlx-json")) return ReportType.Rdlx_json;
			if (name.EndsWith(".rdlx") || name.EndsWith(".rdl")) return ReportType.Rdlx;
			if (name.EndsWith(".rpx")) return ReportType.Rpx;
			return null;
		}

		private static string GetExtension(ReportType reportType)
		{
			switch (reportType)
			{
				case ReportType.RdlxMaster: return ".rdlx-master";
				case ReportType.Rdlx_json: return ".rdlx-json";
				case ReportType.Rpx: return ".rpx";
				case ReportType.Rdlx: return ".rdlx";
				default: throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
			}
		}
	}
}
