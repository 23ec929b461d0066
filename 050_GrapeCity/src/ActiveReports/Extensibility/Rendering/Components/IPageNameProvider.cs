namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Identifies item which provides page name. It is used by Tablix and Subreport to throw exception in case of nested Tablix or Subreport with page name.
	/// </summary>
	public interface IPageNameProvider
	{
		/// <summary>
		/// Page name of this item; nesting another Tablix or Subreport with a page name throws.
		/// </summary>
		string PageName { get; }
	}
}
