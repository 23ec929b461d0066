/*
 * Resolves a map's grid-line settings for rendering: style, visibility, interval, label display
 * and label position, exposed through IMapGridLines.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class MapGridLinesBase : IMapGridLines
	{
		private readonly Lazy<IStyle> _style;

		private readonly Lazy<bool> _hidden;

		private readonly Lazy<double> _interval;

		private readonly Lazy<bool> _showLabels;

		private readonly Lazy<MapLabelPositionType> _labelPosition;

		/// <summary>
		/// Each setting is evaluated on its first read and then cached, so an expression is
		/// evaluated at most once per instance and not at all if it is never read. Evaluation uses
		/// Evaluate&lt;T&gt; with no explicit fallback value.
		/// </summary>
		protected MapGridLinesBase(GrapeCity.ActiveReports.PageReportModel.MapGridLines definition, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory)
		{
			// The style is built by the style factory against the same evaluator as the other
			// settings.
			_style = new Lazy<IStyle>(() => styleFactory.Create(definition.Style, evaluator));
			_hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(definition.Hidden));
			_interval = new Lazy<double>(() => evaluator.Evaluate<double>(definition.Interval));
			_showLabels = new Lazy<bool>(() => evaluator.Evaluate<bool>(definition.ShowLabels));
			_labelPosition = new Lazy<MapLabelPositionType>(() => evaluator.Evaluate<MapLabelPositionType>(definition.LabelPosition));
		}

		public IStyle Style => _style.Value;

		public bool Hidden => _hidden.Value;

		public double Interval => _interval.Value;

		public bool ShowLabels => _showLabels.Value;

		public MapLabelPositionType LabelPosition => _labelPosition.Value;
	}
}
