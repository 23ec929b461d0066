/*
 * Supplies the fixed default rules for laying out axis labels. One shared instance serves both as
 * the layout policy and as its own builder, so the builder collection can hold it directly. Every
 * policy method returns a constant and ignores its arguments. queryInterface exposes the instance
 * only under the two interface names it handles.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultAxisLabelLayoutPolicy : IAxisLabelLayoutPolicy, IQueryInterface, IAxisLabelLayoutPolicyBuilder
    {
        public static readonly _DefaultAxisLabelLayoutPolicy defaultAxisLabelLayoutPolicy;

        static _DefaultAxisLabelLayoutPolicy()
        {
            defaultAxisLabelLayoutPolicy = new _DefaultAxisLabelLayoutPolicy();
        }

        public bool _canWordWrap(string word, double size, IRender render)
        {
            return true;
        }

        public double _autoChangeAngle(double? angle)
        {
            // Returns -45 no matter which angle is passed, including null.
            return -45;
        }

        public double _layoutCount()
        {
            return 2;
        }

        /// <summary>
        /// The null result means no automatic overflow mode is set, for any angle.
        /// </summary>
        public TextOverflow? _autoOverflow(double? angle)
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers get no separator list.
        /// </summary>
        public List<string> _wordWrapSeparators()
        {
            return null;
        }

        /// <summary>
        /// Ignores the axis view and options and always hands back the shared instance.
        /// </summary>
        public IAxisLabelLayoutPolicy _buildAxisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions)
        {
            return this;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Any other name, including "IQueryInterface", returns null.
            switch (name)
            {
                case "IAxisLabelLayoutPolicyBuilder":
                case "IAxisLabelLayoutPolicy":
                    return this;
            }
            return null;
        }
    }
}
