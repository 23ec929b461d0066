/*
 * Turns a report-model map sub item into the rendering-side IMapSubItem, deferring each public
 * property until its first read. The constructor rejects missing arguments and keeps the
 * definition and evaluator for subclasses. It wraps style, margins, location, size and z-index
 * each in a Lazy that calls the evaluator or style factory once. EvalLocation and EvalSize rebuild
 * location and size as extensibility-layer objects, and return null when the definition has none.
 * Shadow intensity arrives as an already-built Lazy from the caller, so several sub items can
 * share one evaluation of it.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using MapLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapLocation;
using MapSize = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapSize;
using MapUnit = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// 2D Map Sub Item base class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class MapSubItem : IMapSubItem
    {
        /// <summary>
        /// Built by the caller, not here; reading ShadowIntensity requires the caller to have
        /// passed a non-null Lazy.
        /// </summary>
        private readonly Lazy<double> _shadowIntensity;
        private readonly Lazy<IStyle> _style;
        private readonly Lazy<Length> _leftMargin;
        private readonly Lazy<Length> _topMargin;
        private readonly Lazy<Length> _rightMargin;
        private readonly Lazy<Length> _bottomMargin;
        private readonly Lazy<MapLocation> _mapLocation;
        private readonly Lazy<MapSize> _mapSize;
        private readonly Lazy<int> _zIndex;

        /// <summary>
        /// Ctor initializing sub item with properties of ROM map sub item.
        /// </summary>
        /// <param name="subItem"></param>
        /// <param name="evaluator"></param>
        /// <param name="styleFactory"></param>
        /// <param name="shadowIntensity"></param>
        protected MapSubItem(PageReportModel.MapSubItem subItem, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, Lazy<double> shadowIntensity)
        {
            // These checks run before any Lazy is created, so a missing argument fails at
            // construction instead of on a later property read; shadowIntensity is the one
            // argument left unchecked.
            if (subItem == null) throw new ArgumentNullException(nameof(subItem));
            if (evaluator == null) throw new ArgumentNullException(nameof(evaluator));
            if (styleFactory == null) throw new ArgumentNullException(nameof(styleFactory));

            RdlSubItem = subItem;
            Evaluator = evaluator;
            _shadowIntensity = shadowIntensity;
            // The style is built by the factory from the definition's Style, using this item's
            // evaluator.
            _style = new Lazy<IStyle>(() => styleFactory.Create(subItem.Style, evaluator));
            // Each margin passes "0pt" as the default to EvaluateLength and is evaluated
            // separately, on the first read of that margin alone.
            _leftMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.LeftMargin, "0pt"));
            _topMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.TopMargin, "0pt"));
            _rightMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.RightMargin, "0pt"));
            _bottomMargin = new Lazy<Length>(() => evaluator.EvaluateLength(subItem.BottomMargin, "0pt"));
            _mapLocation = new Lazy<MapLocation>(() => EvalLocation(subItem.MapLocation, evaluator));
            _mapSize = new Lazy<MapSize>(() => EvalSize(subItem.MapSize, evaluator));
            // The z-index passes 0 as the default value.
            _zIndex = new Lazy<int>(() => evaluator.Evaluate(subItem.ZIndex, 0));
        }

        /// <summary>
        /// Each inner Lazy is read straight away, so Left, Top and Unit are evaluated together
        /// whenever this method runs, which is on the first read of MapLocation.
        /// </summary>
        private static MapLocation EvalLocation(PageReportModel.MapLocation location, IExpressionEvaluatorService evaluator)
        {
            // A definition with no location yields null rather than a location filled with
            // defaults, so readers of MapLocation must handle null.
            if (location == null) return null;
            // Defaults passed to the evaluator are 0.0 for Left and Top and Percentage for Unit.
            return new MapLocation
            {
                Left = new Lazy<double>(() => evaluator.Evaluate(location.Left, 0.0)).Value,
                Top = new Lazy<double>(() => evaluator.Evaluate(location.Top, 0.0)).Value,
                Unit = new Lazy<MapUnit>(() => evaluator.Evaluate(location.Unit, MapUnit.Percentage)).Value
            };
        }

        /// <summary>
        /// Mirrors EvalLocation: a null definition gives null. Width, Height and Unit are evaluated
        /// together, with 0.0 and Percentage passed as defaults.
        /// </summary>
        private static MapSize EvalSize(PageReportModel.MapSize size, IExpressionEvaluatorService evaluator)
        {
            if (size == null) return null;
            return new MapSize
            {
                Width = new Lazy<double>(() => evaluator.Evaluate(size.Width, 0.0)).Value,
                Height = new Lazy<double>(() => evaluator.Evaluate(size.Height, 0.0)).Value,
                Unit = new Lazy<MapUnit>(() => evaluator.Evaluate(size.Unit, MapUnit.Percentage)).Value
            };
        }

        /// <summary>
        /// The ROM definition.
        /// </summary>
        protected PageReportModel.MapSubItem RdlSubItem { get; private set; }

        /// <summary>
        /// Expression evaluator.
        /// </summary>
        protected IExpressionEvaluatorService Evaluator { get; private set; }

        /// <inheritdoc />
        public double ShadowIntensity => _shadowIntensity.Value;

        /// <inheritdoc />
        public IStyle Style => _style.Value;

        /// <inheritdoc />
        public MapLocation MapLocation => _mapLocation.Value;

        /// <inheritdoc />
        public MapSize MapSize => _mapSize.Value;

        /// <inheritdoc />
        public Length LeftMargin => _leftMargin.Value;

        /// <inheritdoc />
        public Length RightMargin => _rightMargin.Value;

        /// <inheritdoc />
        public Length TopMargin => _topMargin.Value;

        /// <inheritdoc />
        public Length BottomMargin => _bottomMargin.Value;

        /// <inheritdoc />
        /// <summary>
        /// Gets the Z index of this item.
        /// </summary>
        /// <value>The Z index.</value>
        public int ZIndex => _zIndex.Value;
    }
}
