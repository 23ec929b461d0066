/*
 * Content range that adds a group index to its owner.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IFixedPageLayoutRange : IContentRange
	{
		int GroupIndex { get; }
	}
}
