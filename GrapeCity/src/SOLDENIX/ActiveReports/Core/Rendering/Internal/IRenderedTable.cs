/*
 * Rendered table that combines the data region, overflow, paging and document map roles, and adds
 * settings for repeating blank rows, limiting details per page and preventing an orphaned header.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IRenderedTable : ITable, IDataRegion, IOverflowItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
	{
		RepeatBlankRows RepeatBlankRows { get; }

		int MaxDetailsPerPage { get; }

		bool PreventOrphanedHeader { get; }
	}
}
