/*
 * Turns a report definition's map sub item into rendering values that are evaluated only on
 * demand. The constructor checks its arguments and keeps the definition and evaluator for
 * subclasses. It wraps the style, the four margins, location, size and z-index each in a Lazy, so
 * no expression runs until the matching property is first read, and the result is then cached.
 * Shadow intensity is not evaluated here: the caller supplies it as a ready-made Lazy.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Represents the map sub item.
	/// </summary>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class MapSubItem : IMapSubItem
	{
		#region fields

		/// <summary>
		/// Stored exactly as passed in; the caller owns its factory, so this class only reads its
		/// value.
		/// </summary>
		private readonly Lazy<double> _shadowIntensity;
		private readonly Lazy<IStyle> _style;
		private readonly Lazy<Length> _leftMargin;
		private readonly Lazy<Length> _topMargin;
		private readonly Lazy<Length> _rightMargin;
		private readonly Lazy<Length> _bottomMargin;
		private readonly Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation> _mapLocation;
		private readonly Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize> _mapSize;
		private readonly Lazy<int> _zIndex;

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MapSubItem"/> class.
		/// </summary>
		/// <param name="subItem">Definition of map sub item.</param>
		/// <param name="evaluator">Expression evaluator.</param>
		/// <param name="styleFactory">Style factory.</param>
		/// <param name="shadowIntensity">Shadow intensity.</param>
		protected MapSubItem(PageReportModel.MapSubItem subItem, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, Lazy<double> shadowIntensity)
		{
			// These checks run eagerly so that a missing argument fails at construction, not later
			// inside a lazy factory on the first property read.
			if (subItem == null)
			{
				throw new ArgumentNullException(nameof(subItem));
			}

			if (evaluator == null)
			{
				throw new ArgumentNullException(nameof(evaluator));
			}

			if (styleFactory == null)
			{
				throw new ArgumentNullException(nameof(styleFactory));
			}

			// Kept so subclasses can evaluate their own expressions against the same definition
			// and evaluator.
			RdlSubItem = subItem;
			Evaluator = evaluator;

			_shadowIntensity = shadowIntensity;
			// The lambdas capture the constructor parameters directly, so each factory needs
			// nothing but the captured definition and evaluator when it finally runs.
			_style = new Lazy<IStyle>(() => styleFactory.Create(subItem.Style, evaluator));
			// Each margin passes "0pt" as the fallback default to EvaluateLength.
			_leftMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.LeftMargin, "0pt"));
			_topMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.TopMargin, "0pt"));
			_rightMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.RightMargin, "0pt"));
			_bottomMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.BottomMargin, "0pt"));
			// Location and size go through helpers that return null when the definition has none,
			// so MapLocation and MapSize can be null.
			_mapLocation = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation>(() => EvalLocation(subItem.MapLocation, evaluator));
			_mapSize = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize>(() => EvalSize(subItem.MapSize, evaluator));
			// The z-index passes 0 as its fallback default.
			_zIndex = new Lazy<int>(() => evaluator.Evaluate(subItem.ZIndex, 0));
		}

		/// <summary>
		/// Returns null for a null definition location. Otherwise it reads each inner Lazy's Value
		/// at once, so Left, Top and Unit are all evaluated right away, inside the outer
		/// _mapLocation factory. The defaults passed are 0.0 for Left and Top and Percentage for
		/// Unit.
		/// </summary>
		private static GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation EvalLocation(GrapeCity.ActiveReports.PageReportModel.MapLocation location, IExpressionEvaluatorService evaluator)
		{
			return location == null ? null : new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation
			{
				Left = new Lazy<double>(() => evaluator.Evaluate(location.Left, 0.0)).Value,
				Top = new Lazy<double>(() => evaluator.Evaluate(location.Top, 0.0)).Value,
				Unit = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit>(() => evaluator.Evaluate(location.Unit, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit.Percentage)).Value
			};
		}

		/// <summary>
		/// Works like EvalLocation: a null definition size yields null. Otherwise Width and Height
		/// are evaluated right away with 0.0 defaults, and Unit with a Percentage default.
		/// </summary>
		private static GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize EvalSize(GrapeCity.ActiveReports.PageReportModel.MapSize size, IExpressionEvaluatorService evaluator)
		{
			return size == null ? null : new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize
			{
				Width = new Lazy<double>(() => evaluator.Evaluate(size.Width, 0.0)).Value,
				Height = new Lazy<double>(() => evaluator.Evaluate(size.Height, 0.0)).Value,
				Unit = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit>(() => evaluator.Evaluate(size.Unit, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit.Percentage)).Value
			};
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the Definition of map sub item.
		/// </summary>
		protected PageReportModel.MapSubItem RdlSubItem { get; private set; }
		/// <summary>
		/// Gets the expression evaluator.
		/// </summary>
		protected IExpressionEvaluatorService Evaluator { get; private set; }

		/// <summary>
		/// Gets the shadow intensity.
		/// </summary>
		public double ShadowIntensity
		{
			// The first read runs the supplied factory; later reads return the cached result.
			get { return _shadowIntensity.Value; }
		}
		/// <summary>
		/// Gets the style.
		/// </summary>
		public IStyle Style
		{
			// The first read asks the style factory to build the style from the definition's style
			// and the evaluator.
			get { return _style.Value; }
		}
		/// <summary>
		/// Gets the location.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation MapLocation
		{
			// Null when the definition has no location. Otherwise all three fields are evaluated
			// together on the first read.
			get { return _mapLocation.Value; }
		}
		/// <summary>
		/// Gets the size.
		/// </summary>
		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize MapSize
		{
			// Null when the definition has no size. Otherwise width, height and unit are evaluated
			// together on the first read.
			get { return _mapSize.Value; }
		}
		/// <summary>
		/// Gets the left Margin.
		/// </summary>
		public Length LeftMargin
		{
			get { return _leftMargin.Value; }
		}
		/// <summary>
		/// Gets the Right Margin.
		/// </summary>
		public Length RightMargin
		{
			get { return _rightMargin.Value; }
		}
		/// <summary>
		/// Gets the top margin.
		/// </summary>
		public Length TopMargin
		{
			get { return _topMargin.Value; }
		}
		/// <summary>
		/// Gets the bottom Margin.
		/// </summary>
		public Length BottomMargin
		{
			get { return _bottomMargin.Value; }
		}
		/// <summary>
		/// Gets the Z-Index.
		/// </summary>
		public int ZIndex
		{
			get { return _zIndex.Value; }
		}

		#endregion
	}
}
