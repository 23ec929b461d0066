/*
 * Describes one conversion job: the source and target paths, plus report kinds taken from the
 * source file's extension and from the requested output format. Program builds one per input file
 * and dispatches on these kinds.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Imports
{
	internal enum SourceReportTypes
	{
		Crystal,
		Access,
		Excel,
		Rpx,
		SSRS,
		Unknown
	}

	internal enum TargetReportTypes
	{
		Section,
		Page,
		Unknown
	}

	/// <summary>
	/// Program uses the Rdl member as a label in its start-of-conversion log message.
	/// </summary>
	internal enum LogFormats
	{
		Rdl,
		RDLX,
		RPX
	}

	internal class ConvertionItems
	{
		public readonly string SourceFileName;
		public readonly SourceReportTypes SourceReportType;
		public readonly string TargetFileName;
		public readonly TargetReportTypes TargetReportType;

		public ConvertionItems(string sourceFileName, string targetFileName, string outFormat)
		{
			SourceFileName = sourceFileName;
			TargetFileName = targetFileName;
			// Extension matching ignores case, so Report.RPT counts as Crystal. A missing or
			// unlisted extension gives Unknown, which ConvertItem later reports as a failure.
			switch ((Path.GetExtension(sourceFileName) ?? string.Empty).ToLowerInvariant())
			{
				case ".rpt":
					SourceReportType = SourceReportTypes.Crystal;
					break;
				case ".mdb":
				case ".accdb":
					SourceReportType = SourceReportTypes.Access;
					break;
				case ".xlsx":
					SourceReportType = SourceReportTypes.Excel;
					break;
				case ".rpx":
					SourceReportType = SourceReportTypes.Rpx;
					break;
				case ".rdl":
					SourceReportType = SourceReportTypes.SSRS;
					break;
				default:
					SourceReportType = SourceReportTypes.Unknown;
					break;
			}

			// The format is compared case-sensitively: "rdlx" maps to Page and "rpx" to Section,
			// while "RDLX" becomes Unknown.
			switch (outFormat)
			{
				case "rdlx":
					TargetReportType = TargetReportTypes.Page;
					break;
				case "rpx":
					TargetReportType = TargetReportTypes.Section;
					break;
				default:
					TargetReportType = TargetReportTypes.Unknown;
					break;
			}
		}
	}
}
