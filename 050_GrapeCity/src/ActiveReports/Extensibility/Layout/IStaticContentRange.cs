/*
 * Range with float start and end offsets on both axes, a completion flag per axis and an integer
 * item size.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IStaticContentRange : IContentRange
	{
		float StartVertRange { get; }

		float EndVertRange { get; }

		float StartHorzRange { get; }

		float EndHorzRange { get; }

		bool CompleteItemHorizontally { get; }

		bool CompleteItemVertically { get; }

		int ItemWidth { get; }

		int ItemHeight { get; }
	}
}
