/*
 * Content that spans a number of rows and columns.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ISpannedContent
	{
		ILayoutArea Content { get; }

		int RowSpan { get; }

		int ColSpan { get; }
	}
}
