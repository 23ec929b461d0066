using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines a name of the report that is changed
	/// </summary>
	public sealed class ReportNameChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="reportName">Name of the report.</param>
		public ReportNameChangedEventArgs(string reportName)
		{
			// The name is stored as given, with no null or empty check.
			ReportName = reportName;
		}

		/// <summary>
		/// Name of report that is changed.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string", Justification = "Completely correct reference to string type")]
		public string ReportName
		{
			// Getter-only property, so the name is set once in the constructor.
			get;
		}
	}
}
