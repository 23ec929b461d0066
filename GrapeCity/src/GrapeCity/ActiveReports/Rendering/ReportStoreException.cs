/*
 * Reports failures in resolving report-part libraries, each with a code and a fixed message. Every
 * factory also puts the offending library path, library name, part name or item name into the
 * exception's Data under "Library", "ReportPart" or "ReportItem". The private constructor makes
 * these factories the only way to create one.
 */
using System;

namespace GrapeCity.ActiveReports.Rendering
{
	public sealed class ReportStoreException : Exception
	{
		public enum Errors
		{
			LibraryNotFound,
			LibraryReportPartNotFound,
			LibraryReportItemNotFound,
			LibraryReferenceNotFound
		}

		public Errors Code { get; }

		private ReportStoreException(Errors code, string message)
			: base(message)
		{
			Code = code;
		}

		internal static ReportStoreException LibraryNotFound(string libraryPath) => new ReportStoreException(Errors.LibraryNotFound, "Library not found.") { Data = { { "Library", libraryPath } } };

		internal static ReportStoreException LibraryReportPartNotFound(string reportPart) => new ReportStoreException(Errors.LibraryReportPartNotFound, "Report part not found.") { Data = { { "ReportPart", reportPart } } };

		public static ReportStoreException LibraryReportItemNotFound(string reportPartName, string reportItemName) => new ReportStoreException(Errors.LibraryReportItemNotFound, "Report item for the report part was not found.") { Data = { { "ReportPart", reportPartName }, { "ReportItem", reportItemName } } };

		/// <summary>
		/// This factory uses the LibraryReferenceNotFound code.
		/// </summary>
		public static ReportStoreException InvalidLibraryReference(string libraryName) => new ReportStoreException(Errors.LibraryReferenceNotFound, "Invalid library reference.") { Data = { { "Library", libraryName } } };
    }
}
