/*
 * Presents a container report item definition as a rectangle render component, reading layout
 * settings from the definition and filling in defaults where the definition leaves a choice open.
 * Child items are built through the rendering context for the current data scope on every access,
 * and RenderComponents exposes that same sequence so tree walkers reach the nested items. Overflow
 * and whitespace consumption can also depend on the parent report, and the page name comes from
 * the program's PageName delegate run against the data scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	internal sealed class Rectangle : ShapeRenderComponent, IRectangle, IShape, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IReportItemContainer, IPageRegion, IScrollableRectangle, IPageNameProvider
	{
		public Rectangle(ContainerProgram program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		private Container RectangleDefinition => (Container)ReportItemDefinition;

		private ContainerProgram MyProgram => (ContainerProgram)Program;

		public override global::GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput
		{
			get
			{
				global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput dataElementOutput = base.ReportItemDefinition.DataElementOutput;
				// Auto is turned into ContentsOnly before conversion, so a rectangle left on Auto
				// emits its contents without an element of its own.
				if (dataElementOutput == global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput.Auto)
				{
					dataElementOutput = global::GrapeCity.ActiveReports.PageReportModel.DataElementOutput.ContentsOnly;
				}
				return RenderTools.ConvertRdlDataElementOutput(dataElementOutput, RectangleDefinition);
			}
		}

		public override IEnumerable<IRenderComponent> RenderComponents => ReportItems.Cast<IRenderComponent>();

		public IEnumerable<IReportItem> ReportItems => base.RenderingContext.CreateReportItems(RectangleDefinition.ReportItems, DataScope);

		public bool PageBreakAtStart => RectangleDefinition.PageBreakAtStart;

		public bool PageBreakAtEnd => RectangleDefinition.PageBreakAtEnd;

		public EndSection EndSection => RectangleDefinition.NewPage.ToEndSection();

		public bool ConsumeWhiteSpace
		{
			get
			{
				// When the report-wide ConsumeContainerWhitespace flag is set, it forces true
				// whatever the rectangle's own setting is.
				if (!base.ParentReport.ConsumeContainerWhitespace)
				{
					return RectangleDefinition.ConsumeWhiteSpace;
				}
				return true;
			}
		}

		public bool CanGrow => RectangleDefinition.CanGrow;

		public Overflow Overflow
		{
			get
			{
				if (RectangleDefinition.Overflow == Overflow.Default)
				{
					// A Default overflow becomes Scroll only when the parent is a ReportBase whose
					// viewer type is Dashboard; any other parent gives Grow.
					if (!(base.ParentReport is ReportBase reportBase) || reportBase.ViewerType != ViewerType.Dashboard)
					{
						return Overflow.Grow;
					}
					return Overflow.Scroll;
				}
				return RectangleDefinition.Overflow;
			}
		}

		public string PageName => MyProgram.PageName.Invoke(DataScope);
	}
}
