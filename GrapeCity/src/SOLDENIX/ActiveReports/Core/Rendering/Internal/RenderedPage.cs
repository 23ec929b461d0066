/*
 * Resolves a page definition into a renderable page bound to a data scope. It exposes size,
 * margins, orientation, style, visibility and report items, combining each dimension with the
 * matching report-level value. The Hidden expression is compiled once, in the constructor, through
 * PageProgram; visibility is then evaluated against the data scope on each read, with toggle state
 * able to invert it. LayoutExtensions4 derives the content area by subtracting margins from the
 * page size.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class LayoutExtensions4
	{
		public static Length GetContentWidth(this IRenderedPage definedPage)
		{
			// For a page 8.5in wide with 1in left and right margins, the content width is 6.5in.
			return definedPage.Width - definedPage.LeftMargin - definedPage.RightMargin;
		}

		public static Length GetContentHeight(this IRenderedPage definedPage)
		{
			return definedPage.Height - definedPage.TopMargin - definedPage.BottomMargin;
		}
	}

	internal sealed class RenderedPage : RenderComponentBase, IRenderedPage, IPage, IRenderComponent, IServiceProvider, IReportItemContainer, IToggleReceiver
	{
		private readonly PageReportModel.Page _pageDefinition;

		private readonly IReportRenderingContext _renderingContext;

		private readonly IDataScopeInternal _dataScope;

		private readonly RenderedPage.PageProgram _program;

		public RenderedPage(IReportRenderingContext renderingContext, PageReportModel.Page pageDefinition, IDataScopeInternal dataScope)
		{
			if (renderingContext == null)
			{
				throw new ArgumentNullException("renderingContext");
			}
			if (pageDefinition == null)
			{
				throw new ArgumentNullException("pageDefinition");
			}
			if (dataScope == null)
			{
				throw new ArgumentNullException("dataScope");
			}
			this._renderingContext = renderingContext;
			this._dataScope = dataScope;
			this._pageDefinition = pageDefinition;
			// The rendering context also serves as the program services, and the page's Hidden
			// expression is compiled here once for this instance.
			this._program = new RenderedPage.PageProgram(this._renderingContext, this._pageDefinition, this._dataScope.DataContent);
		}

		/// <summary>
		/// Items are created through the rendering context on every access, not cached.
		/// </summary>
		public IEnumerable<IReportItem> ReportItems => this._renderingContext.CreateReportItems(this._pageDefinition.ReportItems, this._dataScope);

		public override IEnumerable<IRenderComponent> RenderComponents => this.ReportItems.Cast<IRenderComponent>();

		public bool ThrowIfPlaceHoldersEmpty => this._pageDefinition.ThrowIfPlaceHoldersEmpty;

		public bool Hidden
		{
			get
			{
				// A page with no Visibility is always visible; a ToggleItem sends the decision
				// through the toggle state, and otherwise the compiled Hidden expression decides.
				global::GrapeCity.ActiveReports.PageReportModel.Visibility visibility = this._pageDefinition.Visibility;
				if (visibility == null)
				{
					return false;
				}
				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					return this.IsHiddenByToggle();
				}
				return this._program.Hidden.Invoke(this._dataScope);
			}
		}

		private bool IsHiddenByToggle()
		{
			// When the toggle state has changed, the evaluated Hidden value is inverted; for
			// example, a page whose expression says hidden becomes visible once toggled.
			if (!DataScopeExtensions2.IsToggleStateChanged(this._dataScope, this._renderingContext, this._pageDefinition, this.ToggleItem))
			{
				return this._program.Hidden.Invoke(this._dataScope);
			}
			return !this._program.Hidden.Invoke(this._dataScope);
		}

		public string ToggleItem => this._pageDefinition.Visibility?.ToggleItem;

		/// <summary>
		/// Lets a caller evaluate this page's style in a scope other than the page's own; Style
		/// passes the page's scope.
		/// </summary>
		public IStyle GetStyleForDataScope(IDataScopeInternal dataScope)
		{
			return ReportStyleExtensions.GetStyle(this._renderingContext, this._pageDefinition.Style, dataScope);
		}

		public IStyle Style => this.GetStyleForDataScope(this._dataScope);

		public PaperOrientation PaperOrientation
		{
			get
			{
				// Any orientation other than Landscape, including unset values, maps to Portrait.
				if (this._pageDefinition.PaperOrientation != PageReportModel.PaperOrientation.Landscape)
				{
					return PaperOrientation.Portrait;
				}
				return PaperOrientation.Landscape;
			}
		}

		/// <summary>
		/// Each dimension pairs the page's own value with the matching report-level value through
		/// MakeValid.
		/// </summary>
		public Length Width => LengthExtensions.MakeValid(this._pageDefinition.Width, this._renderingContext.Report.PageWidth);

		public Length Height => LengthExtensions.MakeValid(this._pageDefinition.Height, this._renderingContext.Report.PageHeight);

		public Length LeftMargin => LengthExtensions.MakeValid(this._pageDefinition.LeftMargin, this._renderingContext.Report.LeftMargin);

		public Length TopMargin => LengthExtensions.MakeValid(this._pageDefinition.TopMargin, this._renderingContext.Report.TopMargin);

		public Length RightMargin => LengthExtensions.MakeValid(this._pageDefinition.RightMargin, this._renderingContext.Report.RightMargin);

		public Length BottomMargin => LengthExtensions.MakeValid(this._pageDefinition.BottomMargin, this._renderingContext.Report.BottomMargin);

		/// <summary>
		/// Provides all data required to construct <see cref="RenderedPage"/>.
		/// </summary>
		public sealed class PageProgram : ProgramBase
		{
			public EvalFunc<bool> Hidden { get; }

			public PageProgram(IProgramServices services, PageReportModel.Page pageDefinition, Content dataContent) : base(services, dataContent, false)
			{
				// A missing Visibility passes a null expression to the compiler rather than
				// skipping compilation.
				Hidden = CompileExpression<bool>(pageDefinition.Visibility?.Hidden, false, false, null);
			}
		}
	}
}
