/*
 * Replaces the label layout of circular reference lines when the configuration names this plugin.
 * inject looks for a plugin option whose type and name both equal this plugin's, and only then,
 * for circle overlay items, hands the owner a _KrewRadarReferenceLineLabelLayout. That layouter
 * first runs the standard circle label layout, then, for top-center or bottom-center labels, moves
 * the text and its rectangle right by half the label width plus an "x,y" offset, with y negated.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class KrewRadarReferenceLineLabelLayoutPlugin : IReferenceLineLabelLayoutInjector, IQueryInterface, IPlugin
    {
        public static readonly KrewRadarReferenceLineLabelLayoutPlugin defaultPlugin = new KrewRadarReferenceLineLabelLayoutPlugin();

        public KrewRadarReferenceLineLabelLayoutPlugin()
        {
            this.PluginName = "KrewRadarReferenceLineLabelLayoutPlugin";
            this.PluginType = "ReferenceLineLabelLayout";
            this.priority = 10;
        }

        public string PluginName { get; private set; }

        public string PluginType { get; private set; }

        public double priority { get; private set; }

        public void inject(IReferenceLineCartesianOverlayItemView owner, List<IConfigPluginOption> pluginOptions)
        {
            // Null or empty options leave the owner's layouter unchanged.
            if (pluginOptions == null || pluginOptions.Count <= 0) return;
            if (pluginOptions.filter(this.IsMatchingPluginOption).Count <= 0) return;

            // Non-circle owners are ignored even when a matching option is present.
            if (owner is ICircleReferenceLineCartesianOverlayItemView)
            {
                IReferenceLineLabelLayout rl = new _KrewRadarReferenceLineLabelLayout(owner as ICircleReferenceLineCartesianOverlayItemView);
                owner._injectLabelLayouter(rl);
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IReferenceLineLabelLayoutInjector")
                return this;
            if (name == "IPlugin")
                return this;
            return null;
        }

        private bool IsMatchingPluginOption(IConfigPluginOption option)
        {
            if (option.type == this.PluginType)
            {
                return option.name == this.PluginName;
            }
            return false;
        }
    }

    public class _KrewRadarReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        private readonly IOverlayLabelOption labelOption;
        private readonly ICircleReferenceLineCartesianOverlayItemView _refLine;

        public _KrewRadarReferenceLineLabelLayout(ICircleReferenceLineCartesianOverlayItemView referenceLine)
        {
            // The label option is read from the line's overlay definition once, at construction.
            this.labelOption = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._refLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            IKrewRadarReferenceLineLabelOffsetOption offsetOption = null;
            if (this.labelOption is IKrewRadarReferenceLineLabelOffsetOption)
            {
                offsetOption = this.labelOption as IKrewRadarReferenceLineLabelOffsetOption;
            }
            else
            {
                // A label option that does not carry an offset is wrapped so an offset can still
                // be read below.
                offsetOption = new _KrewRadarReferenceLineLabelOffsetOption(labelOption.option(), false);
            }

            // The standard circle layout must run first, because the adjustment below reads the
            // rectangle and text location it leaves on the label view.
            _CircleReferencelineLabelLayouter layouter = new _CircleReferencelineLabelLayouter(_refLine);
            layouter.layout(render, context);

            OverlayLabelPosition position = this.labelOption.position;
            // Labels at any other position keep the standard layout as is.
            if (position == OverlayLabelPosition.TopCenter ||
                position == OverlayLabelPosition.BottomCenter)
            {
                _ReferenceLineLabelView labelView = _refLine._labelView();
                var rect = labelView._getRectangle();
                var location = labelView._getTextLocation();

                // A missing or malformed offset leaves dx and dy at zero, but the half-width shift
                // still applies.
                var offset = _mapOffset(offsetOption.offset);
                double dx = 0, dy = 0;
                if (offset != null)
                {
                    dx = offset[0];
                    dy = offset[1];
                }

                var size = rect.size;

                // Example: offset "4,6" and label width 20 give dx2 = 4 + 10 = 14 and dy2 = -6, so
                // x grows by 14 and y shrinks by 6.
                double dx2 = dx + 0.5 * size.width, dy2 = -dy;
                location.x += dx2;
                location.y += dy2;
                labelView._setTextLocation(location);

                // The label is laid out again in its old rectangle shifted by the same dx2 and
                // dy2, keeping its size.
                labelView._layout(render, new Rect(rect.left + dx2, rect.top + dy2, size.width, size.height), context);
            }
        }

        /// <summary>
        /// Parses "dx,dy" into two numbers: "3,-2" gives [3, -2], while null, "3" or "3,a" give
        /// null.
        /// </summary>
        private List<double> _mapOffset(string a)
        {
            if (a == null)
                return null;
            try
            {
                var arr = a.split(",");
                if (arr.Count != 2)
                    return null;
                double dx = TypeScript.Functions.parseFloat(arr[0]), dy = TypeScript.Functions.parseFloat(arr[1]);
                if (TypeScript.Functions.isNaN(dx))
                    return null;
                if (TypeScript.Functions.isNaN(dy))
                    return null;
                return new List<double> { dx, dy };
            }
            catch
            {
                // Any exception while splitting or parsing becomes an Error with a fixed message.
                throw new Error("Wrong format of offset.");
            }
        }
    }
}
