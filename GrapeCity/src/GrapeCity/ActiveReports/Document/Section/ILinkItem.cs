/*
 * Item with bounds that also carries a link and a title.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Document.Section;

public interface ILinkItem : IBordered
{
	string Link { get; }

	string Title { get; }
}
