/*
 * Exposes a map distance scale as a dockable sub-item, resolving its fill and border colors from
 * report expressions and its scale factor from the map viewport. Each value is computed on first
 * access and then cached through Lazy wrappers.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MapDistanceScaleItem : MapDockableSubItem, IMapDistanceScale
    {
        /// <summary>
        /// The viewport arrives already wrapped in Lazy, so building this item does not force the
        /// viewport to be created; it is resolved only when ScaleFactor is first read.
        /// </summary>
        private readonly Lazy<IMapViewport> _viewport;
        private readonly Lazy<Color> _scalerColor;
        private readonly Lazy<Color> _scalerBorderColor;
        public MapDistanceScaleItem(GrapeCity.ActiveReports.PageReportModel.MapDistanceScale scale, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, IActionFactory actionFactory, Lazy<IMapViewport> viewport, Lazy<double> scaleBarPoints) :
            base(scale, evaluator, styleFactory, actionFactory, scaleBarPoints)
        {
            // Each color expression is evaluated once, on first read, with White here and DarkGray
            // below passed as the default names before ToColor converts the string.
            _scalerColor = new Lazy<Color>(() => evaluator.Evaluate<string>(scale.ScaleColor, "White").ToColor());
            _scalerBorderColor = new Lazy<Color>(() => evaluator.Evaluate<string>(scale.ScaleBorderColor, "DarkGray").ToColor());
            _viewport = viewport;
        }

        private IMapViewport Viewport => _viewport.Value;

        public Color ScaleColor => _scalerColor.Value;

        public Color ScaleBorderColor => _scalerBorderColor.Value;

        public double ScaleFactor => Viewport.ScaleFactor;
    }
}
