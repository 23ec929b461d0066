/*
 * Supplies Excel-style rules for laying out axis labels: whether a word can wrap, which rotation
 * angle to fall back to, how many layout passes to run and which overflow mode to use. As with the
 * expand policy, one shared instance is builder, policy and plugin. The builder returns it
 * whenever an option has type "AxisLabelLayoutPolicy" and name "Excel". Wrapping checks go to the
 * render's word-wrap policy, using a single-space separator.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelAxisLabelLayoutPolicy : IAxisLabelLayoutPolicy, IQueryInterface, IAxisLabelLayoutPolicyBuilder, IPlugin
    {
        public static readonly _ExcelAxisLabelLayoutPolicy excelAxisLabelLayoutPolicy = new _ExcelAxisLabelLayoutPolicy();

        public IAxisLabelLayoutPolicy _buildAxisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions)
        {
            // Unlike the expand builder, this one does not check what kind of axis it is given.
            if (pluginOptions != null && pluginOptions.Count > 0 && ArrayExtension.filter<IConfigPluginOption>(pluginOptions, new Func<IConfigPluginOption, bool>(IsMatchingOption)).Count > 0)
            {
                return this;
            }
            return null;
        }

        public string PluginName
        {
            get => "Excel";
        }

        public string PluginType
        {
            get => "AxisLabelLayoutPolicy";
        }

        public double priority
        {
            get => 0;
        }

        private bool IsMatchingOption(IConfigPluginOption option)
        {
            if (option.type == PluginType && option.name == PluginName)
            {
                return true;
            }
            return false;
        }

        public bool _canWordWrap(string word, double size, IRender render)
        {
            var renderPolicies = default(IRenderPolicies);
            // A missing render, render-policies interface or wrap policy counts the word as
            // wrappable.
            if (render == null)
            {
                return true;
            }
            renderPolicies = render.queryInterface("IRenderPolicies") as IRenderPolicies;
            if (renderPolicies == null)
            {
                return true;
            }
            if (renderPolicies.wordWrapPolicy == null)
            {
                return true;
            }
            // The wrap policy splits the word at the given size on spaces; only its canWrap flag
            // is returned.
            return renderPolicies.wordWrapPolicy.buildWrappedStrings(render.renderEngine, word, size, _wordWrapSeparators()).canWrap;
        }

        public double _autoChangeAngle(double? angle)
        {
            // With no angle set the fallback is -45; any set angle, including 0 or -45, gives -90.
            if (!angle.HasValue)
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
            // An unset or zero angle wraps the text; any rotation, such as -45, truncates it with
            // an ellipsis instead.
            if (!angle.HasValue || angle == 0)
            {
                return TextOverflow.Wrap;
            }
            return TextOverflow.Ellipsis;
        }

        public List<string> _wordWrapSeparators()
        {
            // A new list is built on each call, so callers may change it freely.
            return new List<string>() { " " };
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IAxisLabelLayoutPolicy" || name == "IAxisLabelLayoutPolicyBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }

    }
}
