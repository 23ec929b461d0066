using System.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// A custom exception class that is thrown when problems occur with a data source.
	/// </summary>
	internal class CredentialsException : DataException
	{
		/// <summary>
		/// Derives from DataException so callers that handle data errors also catch missing
		/// credentials.
		/// </summary>
		internal CredentialsException(string message) : base(message)
		{ }
	}
}
