/*
 * Acts as an axis label expand plugin named "Excel". A builder call hands out the instance when
 * the options ask for it and the axis is a line axis. _expand then computes the area a horizontal
 * axis needs for its labels. queryInterface lets callers reach the same object through its plugin
 * interfaces.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _ExcelAxisLabelExpandPolicy : IAxisLabelExpandPolicy, IQueryInterface, IAxisLabelExpandPolicyBuilder, IPlugin
    {
        /// <summary>
        /// Shared instance. The class keeps no fields, so one object can serve every axis.
        /// </summary>
        public static readonly _ExcelAxisLabelExpandPolicy excelAxisLabelExpandPolicy = new _ExcelAxisLabelExpandPolicy();

        public string name
        {
            get
            {
                return "Excel";
            }
        }

        public string type
        {
            get
            {
                return "AxisLabelExpandPolicy";
            }
        }

        public double priority
        {
            get
            {
                return 0;
            }
        }

        private bool IsMatchingOption(GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            return option.type == type && option.name == name;
        }

        public IRectangle _expand(ILineAxisView axisView)
        {
            // Vertical axes get no expanded rectangle, and callers receive null.
            if (axisView._getDefinition()._orientation == Orientation.Vertical)
            {
                return null;
            }
            IRectangle labelUnion = null;
            double width = 0;

            foreach (var labelView in axisView._labelViews())
            {
                if (labelView._isVisible())
                {
                    var labelViewRectangle = axisView._getLabelViewRectangle(labelView);
                    // The first visible label starts the union from a clone of its rectangle, and
                    // later ones are merged in, so the result's vertical extent covers all visible
                    // labels.
                    labelUnion = labelUnion == null ? labelViewRectangle.clone() : _RectangleUtility._unionOfRectangles(new IRectangle[] { labelUnion, labelViewRectangle });
                    width = Math.b(width, labelViewRectangle.width);
                }
            }
            var rectangle = axisView._rectangle();
            var result = labelUnion == null ? rectangle.clone() : labelUnion;
            // Only the horizontal span is replaced: the axis rectangle is widened by half of width
            // on each side. For example, left 100, width 400 and width 60 give left 70 and width
            // 460. With no visible labels, width stays 0 and the axis rectangle is used as is.
            result.left = rectangle.left - width / 2;
            result.width = rectangle.width + width;
            return result;
        }

        public IAxisLabelExpandPolicy _buildAxisLabelExpandPolicy(IAxisView axisView, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions)
        {
            if (pluginOptions != null && pluginOptions.Count > 0)
            {
                // Needs at least one option whose type and name both match this plugin, and the
                // axis must be a line axis; otherwise the result is null.
                if (pluginOptions.filter(IsMatchingOption).Count > 0)
                {
                    if (axisView is ILineAxisView)
                    {
                        return this;
                    }
                }
            }
            return null;
        }

        static _ExcelAxisLabelExpandPolicy()
        {
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisLabelExpandPolicy":
                case "IAxisLabelExpandPolicyBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
