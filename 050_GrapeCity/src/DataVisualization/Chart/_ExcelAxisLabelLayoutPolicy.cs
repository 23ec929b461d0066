/*
 * Supplies Excel-style axis label layout rules as a plugin. The builder returns the instance
 * whenever a plugin option has type "AxisLabelLayoutPolicy" and name "Excel", with no check on the
 * axis kind. The returned policy then answers questions on rotation angle, overflow mode and
 * whether a word can wrap. Wrapping is judged by the render's word wrap policy, using the
 * separators from _wordWrapSeparators.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelAxisLabelLayoutPolicy: IAxisLabelLayoutPolicy, IQueryInterface, IAxisLabelLayoutPolicyBuilder, IPlugin
    {
        public static readonly _ExcelAxisLabelLayoutPolicy excelAxisLabelLayoutPolicy = new _ExcelAxisLabelLayoutPolicy();

        public IAxisLabelLayoutPolicy _buildAxisLabelLayoutPolicy(IAxisView axisView, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions)
        {
            if (pluginOptions != null && pluginOptions.Count > 0)
            {
                if (pluginOptions.filter(IsMatchingOption).Count > 0)
                {
                    return this;
                }
            }
            return null;
        }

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
                return "AxisLabelLayoutPolicy";
            }
        }

        public double priority
        {
            get
            {
                return 0;
            }
        }

        public bool _canWordWrap(string word, double size, IRender render)
        {
            // Without a render, or when it exposes no IRenderPolicies or no wrap policy, wrapping
            // is assumed to be possible.
            if (render == null)
            {
                return true;
            }
            var render_ = render.queryInterface("IRenderPolicies") as IRenderPolicies;
            if (render_ != null && render_.wordWrapPolicy != null)
            {
                // The wrap policy builds wrapped strings for the word at the given size and
                // separators, and its canWrap flag is the answer.
                return render_.wordWrapPolicy.buildWrappedStrings(render.renderEngine,
                                                                  word,
                                                                  size,
                                                                  _wordWrapSeparators()).canWrap;
            }
            return true;
        }

        public double _autoChangeAngle(double? angle)
        {
            // A null angle switches to -45, and any set angle, 0 included, switches to -90.
            if (angle == null)
            {
                return -45;
            }
            return -90;
        }

        public double _layoutCount()
        {
            return 3;
        }

        public TextOverflow? _autoOverflow(double? angle)
        {
            // Unrotated labels (no angle or 0) wrap, and any other angle, such as -45, truncates
            // with an ellipsis.
            if (angle == null || angle == 0)
            {
                return TextOverflow.Wrap;
            }
            return TextOverflow.Ellipsis;
        }

        public List<string> _wordWrapSeparators()
        {
            // A new list is built on each call, so a caller that changes it does not affect later
            // calls.
            return new List<string> { " " };
        }

        static _ExcelAxisLabelLayoutPolicy()
        {
        }

        private bool IsMatchingOption(GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            return option.type == type && option.name == name;
        }

        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IAxisLabelLayoutPolicy":
                case "IAxisLabelLayoutPolicyBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }
}
