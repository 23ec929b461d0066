/*
 * Header or footer row collection with repeat-on-new-page and print-at-bottom switches.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableHeaderFooterRows : IItemCollection<ITableRow>
	{
		bool RepeatOnNewPage { get; }
		bool PrintAtBottom { get; }
	}
}
