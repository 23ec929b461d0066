/*
 * One laid-out page: its number, a last-page flag, its size, body, header and footer areas, and a
 * group index.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutPage
	{
		int PageNumber { get; }

		bool IsLastInDocument { get; }

		ILayoutArea BodyArea { get; }

		float Width { get; }

		float Height { get; }

		ILayoutArea Header { get; }

		ILayoutArea Footer { get; }

		int GroupIndex { get; }
	}
}
