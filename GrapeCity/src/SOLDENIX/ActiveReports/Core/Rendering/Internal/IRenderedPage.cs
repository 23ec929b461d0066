/*
 * Rendered page that combines the page, render component, service provider, item container and
 * toggle receiver roles. It exposes its style, paper orientation, size and four margins as Length
 * values, and GetStyleForDataScope returns the style for a given data scope.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IRenderedPage : IPage, IRenderComponent, IServiceProvider, IReportItemContainer, IToggleReceiver
	{
		IStyle Style { get; }

		PaperOrientation PaperOrientation { get; }

		Length Width { get; }

		Length Height { get; }

		Length LeftMargin { get; }

		Length TopMargin { get; }

		Length RightMargin { get; }

		Length BottomMargin { get; }

		IStyle GetStyleForDataScope(IDataScopeInternal scope);
	}
}
