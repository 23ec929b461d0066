using System;

namespace GrapeCity.ActiveReports.Core.Export.Tiff.Section
{
	/// <summary>A failure of the cross-platform TIFF export, with the code the section TiffExport turns into its message.</summary>
	[Serializable]
	public class TiffExportException : Exception
	{
		public enum ErrorCodes
		{
			BigTiffNotSupported,
			BitmapNotCreated
		}

		public TiffExportException(ErrorCodes errorCode, Exception innerException) : base(errorCode.ToString(), innerException)
		{
			ErrorCode = errorCode;
		}

		public ErrorCodes ErrorCode { get; }
	}
}
