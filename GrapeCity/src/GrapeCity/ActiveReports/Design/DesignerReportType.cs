namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates designer types.
	/// </summary>
	public enum DesignerReportType
	{
		/// <summary>
		/// Section layout designer.
		/// </summary>
		Section = 0, 
		/// <summary>
		/// Page layout designer.
		/// </summary>
		Page,
		/// <summary>
		/// Rdl designer.
		/// </summary>
		[System.Obsolete("This DesignerReportType should not be used and will be removed in a future release.")]
		Rdl,
		/// <summary>
		/// Rdl MultiSection designer.
		/// </summary>
		RdlMultiSection,
		/// <summary>
		/// Rdl Dashboard designer.
		/// </summary>
		RdlDashboard
	}
}
