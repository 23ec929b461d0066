using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
	/// <summary>
	/// An attribute hinting in which way a <see cref="ContextAttribute"/> shall
	/// be treated.
	/// </summary>
	public enum ContextAttributeUsage
	{
		/// <summary>
		/// The attribute represents the content of the F1 help topic requested.
		/// </summary>
		UsageLookupF1,

		/// <summary>
		/// The attribute shall be transferred as user data to the F1 help topic
		/// requested.
		/// </summary>
		UsageUserData
	}
}
