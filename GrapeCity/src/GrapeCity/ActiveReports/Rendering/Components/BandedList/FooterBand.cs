/*
 * Footer band of a list or group that also exposes the definition's repeat-on-new-page and
 * print-at-bottom flags. Equality requires the other object to be a footer band before deferring
 * to the base comparison, so a footer never equals a header; the hash code stays the base one.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
	internal sealed class FooterBand : Band, IFooterBand, IBand, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem, IReportItemContainer
	{
		internal FooterBand(Components.BandedList.BandedList owner, PageReportModel.Band definition, IDataScopeInternal data)
			: base(owner, definition, data)
		{
		}

		public bool RepeatOnNewPage => Definition.RepeatOnNewPage;

		public bool PrintAtBottom => Definition.PrintAtBottom;

		public override bool Equals(object obj)
		{
			if (obj is IFooterBand o)
			{
				return base.Equals(o);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
