namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates the context menu types of the designer.
	/// </summary>
	public enum ContextMenuTypes
	{
		/// <summary>
		/// Context menu for selecting the report regions.
		/// </summary>
		Section = 0,
		/// <summary>
		/// Context menu for selecting report controls.
		/// </summary>
		Control,
		/// <summary>
		/// Context menu for selecting whole report.
		/// </summary>
		Report,
		/// <summary>
		/// Context menu for selecting RTF controls. This option is now obsolete.
		/// </summary>
		RichText,
		/// <summary>
		/// Context menu for selecting pages in a page report designer.
		/// </summary>
		Page,
		/// <summary>
		/// Context menu for selecting a page tab in a page report designer.
		/// </summary>
		PageTab
	}
}
