using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Documents.Primitives;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Represents the overlay component.
	/// </summary>
	class OverlayComponent : IOverlay
	{
		private readonly IExpressionEvaluatorService _expressionEvaluator;
		private readonly Overlay _overlay;

		/// <summary>
		/// Initializes a new instance of the <see cref="OverlayComponent"/> class.
		/// </summary>
		/// <param name="overlay">The overlay.</param>
		/// <param name="expressionEvaluator">The expression evaluator.</param>
		/// <exception cref="ArgumentNullException">
		/// overlay 
		/// or
		/// expressionEvaluator
		/// </exception>
		public OverlayComponent(Overlay overlay, IExpressionEvaluatorService expressionEvaluator)
		{
			// The overlay is kept and read on every property get, so Value and LegendLabel are
			// evaluated anew each time rather than cached here.
			_overlay = overlay ?? throw new ArgumentNullException(nameof(overlay));
			_expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));

			// An inherited border style is replaced with "Solid" so the overlay is drawn with a
			// visible outline in the preview; this writes to the passed overlay's style, not to a
			// copy.
			if (overlay.Style.BorderStyle.Default.IsInheritedValue())
			{
				overlay.Style.BorderStyle.Default = "Solid";
			}
			// Style is built after the border default is set, so it sees "Solid" rather than the
			// inherited value.
			Style = new DesignStyle(overlay.Style, _expressionEvaluator);
		}
		
		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public OverlayType Type => _overlay.Type;

		/// <summary>
		/// Gets the display.
		/// </summary>
		/// <value>
		/// The display.
		/// </value>
		public DisplayType Display => _overlay.Display;

		/// <summary>
		/// Gets the style.
		/// </summary>
		/// <value>
		/// The style.
		/// </value>
		public IStyle Style { get; }

		/// <summary>
		/// Gets the field.
		/// </summary>
		/// <value>
		/// The field.
		/// </value>
		public string Field => _overlay.Field;

		/// <summary>
		/// Gets the detail level.
		/// </summary>
		/// <value>
		/// The detail level.
		/// </value>
		public DetailLevel DetailLevel => _overlay.DetailLevel;

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>
		/// The value.
		/// </value>
		public object Value => _overlay.Value.IsNullOrEmpty() ? null : _expressionEvaluator.Evaluate(_overlay.Value);

		/// <summary>
		/// Gets the legend label.
		/// </summary>
		/// <value>
		/// The legend label.
		/// </value>
		public string LegendLabel => _overlay.LegendLabel.IsNullOrEmpty() ? null : _expressionEvaluator.Evaluate<string>(_overlay.LegendLabel);

		/// <summary>
		/// Gets the axis.
		/// </summary>
		/// <value>
		/// The axis.
		/// </value>
		public AxisType Axis => _overlay.Axis;

		/// <summary>
		/// Gets the type of the aggregate.
		/// </summary>
		/// <value>
		/// The type of the aggregate.
		/// </value>
		public ReferenceLineAggregateType AggregateType => _overlay.AggregateType;

		/// <summary>
		/// Gets the start.
		/// </summary>
		/// <value>
		/// The start.
		/// </value>
		public double Start => _overlay.Start;

		/// <summary>
		/// Gets the end.
		/// </summary>
		/// <value>
		/// The end.
		/// </value>
		public double End => _overlay.End;

		/// <summary>Gets the order.</summary>
		/// <value>The order.</value>
		public int Order => _overlay.Order;

		/// <summary>Gets the period.</summary>
		/// <value>The period.</value>
		public int Period => _overlay.Period;

		/// <summary>Gets the forward forecast period.</summary>
		/// <value>The forward forecast period.</value>
		public int ForwardForecastPeriod => _overlay.ForwardForecastPeriod;

		/// <summary>Gets the backward forecast period.</summary>
		/// <value>The backward forecast period.</value>
		public int BackwardForecastPeriod => _overlay.BackwardForecastPeriod;

		/// <summary>Gets the intercept.</summary>
		/// <value>The intercept.</value>
		public double? Intercept => _overlay.Intercept;
	}
}
