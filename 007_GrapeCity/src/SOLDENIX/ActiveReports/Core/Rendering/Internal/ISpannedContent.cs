using GrapeCity.ActiveReports.Extensibility.Layout;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ISpannedContent
	{
		ILayoutArea Content { get; }

		int RowSpan { get; }

		int ColSpan { get; }
	}
}
