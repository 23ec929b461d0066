using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.LayoutEngine.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using DrillthroughAction = GrapeCity.ActiveReports.Actions.DrillthroughAction;
using PageModel = GrapeCity.ActiveReports.PageReportModel.Page;
using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A page instance built from a page template in one data scope, with visibility, style, size
	/// and margins resolved against the report.
	/// </summary>
	internal sealed class RenderedPage2 : RenderComponent, IRenderedPage, IToggleReceiver
	{
		private readonly PageModel _pageDefinition;
		private readonly IReportRenderingContext _renderingContext;
		private readonly IDataScopeInternal _dataScope;
		private readonly PageProgram _program;

		/// <summary>
		/// Initializes new instance of Page class
		/// </summary>
		public RenderedPage2(IReportRenderingContext renderingContext, PageModel pageDefinition, IDataScopeInternal dataScope)
		{
			if (renderingContext == null)
				throw new ArgumentNullException(nameof(renderingContext));

			if (pageDefinition == null)
				throw new ArgumentNullException(nameof(pageDefinition));

			if (dataScope == null)
				throw new ArgumentNullException(nameof(dataScope));

			_renderingContext = renderingContext;
			_dataScope = dataScope;

			_pageDefinition = pageDefinition;

			// The visibility expression is compiled once per page instance and evaluated against
			// the data scope whenever Hidden is read.
			_program = new PageProgram(_renderingContext, _pageDefinition, _dataScope.DataContent);
		}

		/// <summary>
		/// Contains a reference to the collection that contains the current page contents.
		/// </summary>
		public IEnumerable<IReportItem> ReportItems
		{
			get { return _renderingContext.CreateReportItems(_pageDefinition.ReportItems, _dataScope); }
		}

		/// <inheritdoc cref="GrapeCity.ActiveReports.Rendering.Components.IRenderComponent.IRenderComponent.RenderComponents" />
		public override IEnumerable<IRenderComponent> RenderComponents => ReportItems.Cast<IRenderComponent>();

		/// <summary>
		/// Defines that the page with no elements shoud throw an error instead of being rendered blank
		/// </summary>
		public bool ThrowIfPlaceHoldersEmpty => _pageDefinition.ThrowIfPlaceHoldersEmpty;

		/// <summary>
		/// With no visibility definition the page is always shown. With a toggle item the result
		/// can be flipped by the toggle state; otherwise the Hidden expression alone decides, and
		/// an unset expression compiles to false.
		/// </summary>
		public bool Hidden
		{
			get
			{
				var visibility = _pageDefinition.Visibility;
				if (visibility == null)
					return false;

				if (!string.IsNullOrEmpty(visibility.ToggleItem))
					return GetToggleStateOnPreviousPage();

				return _program.Hidden(_dataScope);
			}
		}

		private bool GetToggleStateOnPreviousPage()
		{
			// NOTE: This method inverts the result of the expression
			// which was given in `Hidden`. Otherwise, the page would
			// only be displayed when the status is changed in the
			// same page where the `ToggleItem` is located.

			if (!DataScopeExtensions.IsToggleStateChanged(_dataScope, _renderingContext, _pageDefinition, ToggleItem))
				return _program.Hidden(_dataScope);

			return !_program.Hidden(_dataScope);
		}

		/// <summary>
		/// Name of the report item to perform toggle on.
		/// </summary>
		public string ToggleItem => _pageDefinition.Visibility?.ToggleItem;

		public IStyle GetStyleForDataScope(IDataScopeInternal dataScope) => StyleExtensions2.GetStyle(_renderingContext, _pageDefinition.Style, dataScope);

		public IStyle Style => GetStyleForDataScope(_dataScope);

		public PaperOrientation PaperOrientation => _pageDefinition.PaperOrientation == PageReportModel.PaperOrientation.Landscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;

		/// <summary>
		/// Page size and margins fall back to the report-level values through MakeValid, so a page
		/// template may leave any of them unset.
		/// </summary>
		public Length Width => _pageDefinition.Width.MakeValid(_renderingContext.Report.PageWidth);

		public Length Height => _pageDefinition.Height.MakeValid(_renderingContext.Report.PageHeight);

		public Length LeftMargin => _pageDefinition.LeftMargin.MakeValid(_renderingContext.Report.LeftMargin);

		public Length TopMargin => _pageDefinition.TopMargin.MakeValid(_renderingContext.Report.TopMargin);

		public Length RightMargin => _pageDefinition.RightMargin.MakeValid(_renderingContext.Report.RightMargin);

		public Length BottomMargin => _pageDefinition.BottomMargin.MakeValid(_renderingContext.Report.BottomMargin);

		public sealed class PageProgram : ProgramBase
		{
			public EvalFunc<bool> Hidden { get; }

			public PageProgram(IProgramServices services, PageModel definition, Content dataContent) : base(services, dataContent, false)
			{
				Hidden = CompileExpression(definition.Visibility?.Hidden, false);
			}
		}
	}
}
