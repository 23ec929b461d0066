/*
 * Works out the area a horizontal line axis's labels take up, widened by half the widest visible
 * label on each side, and offers itself as a plugin picked by option type "AxisLabelExpandPolicy"
 * and name "Excel". One shared instance acts as builder, policy and plugin.
 * _buildAxisLabelExpandPolicy returns it only for a line axis with a matching option,
 * queryInterface hands it out under three interface names, and _expand then computes the
 * rectangle.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelAxisLabelExpandPolicy : IAxisLabelExpandPolicy, IQueryInterface, IAxisLabelExpandPolicyBuilder, IPlugin
    {
        /// <summary>
        /// The class has no fields, so this one instance can serve every axis that the builder
        /// hands it to.
        /// </summary>
        public static readonly _ExcelAxisLabelExpandPolicy excelAxisLabelExpandPolicy = new _ExcelAxisLabelExpandPolicy();

        public string PluginName
        {
            get => "Excel";
        }

        public string PluginType
        {
            get => "AxisLabelExpandPolicy";
        }

        public double priority
        {
            get => 0;
        }

        /// <summary>
        /// Both type and name must match, for example type "AxisLabelExpandPolicy" with name
        /// "Excel".
        /// </summary>
        private bool IsMatchingOption(IConfigPluginOption option)
        {
            return option.type == PluginType && option.name == PluginName;
        }

        public IRectangle _expand(ILineAxisView axisView)
        {
            IRectangle labelsRectangle = null;
            var maxLabelWidth = 0d;
            // Vertical axes get no expanded rectangle; callers receive null.
            if (axisView._getDefinition()._orientation == Orientation.Vertical)
            {
                return null;
            }
            using (var enumerator = axisView._labelViews().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var labelView = enumerator.Current;
                    if (labelView._isVisible())
                    {
                        var labelRectangle = axisView._getLabelViewRectangle(labelView);
                        // The first visible label starts the union, and each later visible label
                        // grows it.
                        if (labelsRectangle == null)
                        {
                            labelsRectangle = labelRectangle.clone();
                        }
                        else
                        {
                            labelsRectangle = _RectangleUtility._unionOfRectangles(new IRectangle[] { labelsRectangle, labelRectangle });
                        }
                        // Stays 0 when no label is visible, so the axis width is then used
                        // unchanged.
                        maxLabelWidth = GrapeCity.DataVisualization.TypeScript.Math.Max(maxLabelWidth, labelRectangle.width);
                    }
                }
            }
            var axisRectangle = axisView._rectangle();
            IRectangle result;
            // With no visible labels, the axis rectangle supplies the top and height instead.
            if (labelsRectangle != null)
            {
                result = labelsRectangle;
            }
            else
            {
                result = axisRectangle.clone();
            }
            // The horizontal extent always comes from the axis, not the labels. For an axis at
            // left 100 with width 400 and a widest label of 60, the result is left 70 and width
            // 460.
            result.left = axisRectangle.left - maxLabelWidth / 2;
            result.width = axisRectangle.width + maxLabelWidth;
            return result;
        }

        public IAxisLabelExpandPolicy _buildAxisLabelExpandPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions)
        {
            // A null or empty option list, a non-line axis, or no matching option yields null.
            if (pluginOptions != null && pluginOptions.Count > 0 && axisView is ILineAxisView && ArrayExtension.filter<IConfigPluginOption>(pluginOptions, new Func<IConfigPluginOption, bool>(IsMatchingOption)).Count > 0)
            {
                return this;
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IAxisLabelExpandPolicy" || name == "IAxisLabelExpandPolicyBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }

    }
}
