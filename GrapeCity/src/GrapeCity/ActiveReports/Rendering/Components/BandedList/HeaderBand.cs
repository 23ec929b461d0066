/*
 * Header band of a list or group exposing the repeat-on-new-page flag; when it is set, Band
 * reports no end page break. Equality requires the other object to be a header band before the
 * base comparison, and the base hash code is kept.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
	internal sealed class HeaderBand : Band, IHeaderBand, IBand, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem, IReportItemContainer
	{
		internal HeaderBand(Components.BandedList.BandedList owner, PageReportModel.Band definition, IDataScopeInternal data)
			: base(owner, definition, data)
		{
		}

		public bool RepeatOnNewPage => Definition.RepeatOnNewPage;

		public override bool Equals(object obj)
		{
			if (obj is IHeaderBand o)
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
