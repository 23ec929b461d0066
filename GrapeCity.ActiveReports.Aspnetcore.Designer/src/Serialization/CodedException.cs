namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	using System;

	using GrapeCity.ActiveReports.PageReportModel;

	///<summary>
	///Exception that represents an error in work with the designer.
	///</summary>
	internal class CodedException : Exception
	{
		/// <summary>
		/// Error code reported to the client; the middleware passes it through with status 500.
		/// </summary>
		readonly ErrorCode _errorCode;

		///<summary>
		///<see cref="CodedException.ErrorCode"/>
		///</summary>
		public CodedException(string message, ErrorCode errorCode) : base(message)
		{
			_errorCode = errorCode;
		}

		///<summary>
		///<see cref="ErrorCode"/>
		///</summary>
		public ErrorCode ErrorCode => _errorCode;
	}
}
