/*
 * Base for shape components that resolves shape style and rounding radius from a ShapeBase
 * definition, with the radius depending on the style.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class ShapeRenderComponent : ReportItemProgramBase, IShape, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem
	{
		protected ShapeRenderComponent(IReportItemProgram<ReportItem> program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		private ShapeBase ShapeDefinition => (ShapeBase)ReportItemDefinition;

		public IRoundingRadius RoundingRadius
		{
			get
			{
				// With the Default style, each read returns a new component over an empty
				// RoundingRadius and nothing is cached; otherwise one component for the
				// definition's radius is kept and reused.
				if (ShapeStyle == ShapeStyle.Default)
				{
					return new RoundingRadiusComponent(new RoundingRadius(), this);
				}
				if (roundingRadius == null)
				{
					// Passing this as the service provider lets the component obtain the
					// expression evaluator through GetService.
					roundingRadius = new RoundingRadiusComponent(ShapeDefinition.RoundingRadius, this);
				}
				return roundingRadius;
			}
		}

		public ShapeStyle ShapeStyle
		{
			get
			{
				// The parsed style is kept once read and is evaluated again only when the style
				// expression is not constant.
				if (!cachedShapeStyle.HasValue || !ShapeDefinition.ShapeStyle.IsConstant)
				{
					string text = base.ExpressionEvaluator.Evaluate(ShapeDefinition.ShapeStyle) as string;
					// A non-string result leaves the previous cached value in place; with no cached
					// value the Default style is returned.
					if (text != null)
					{
						cachedShapeStyle = (ShapeStyle)Enum.Parse(typeof(ShapeStyle), text);
					}
				}
				return cachedShapeStyle ?? ShapeStyle.Default;
			}
		}

		protected ShapeStyle? cachedShapeStyle;

		private RoundingRadiusComponent roundingRadius;
	}
}
