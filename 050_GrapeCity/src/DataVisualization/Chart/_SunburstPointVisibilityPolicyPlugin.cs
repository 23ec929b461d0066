/*
 * Decides which sunburst points are shown. The builder returns this same instance only for plot
 * views that are both hierarchical and sunburst. The policy keeps every point that is not a
 * sunburst point and every point at depth 1 or less, and keeps deeper points only when they have a
 * key. Name, type and priority are set once in the constructor.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPointVisibilityPolicyPlugin : IPointVisibilityPolicy, IPointVisibilityPolicyBuilder
    {
        /// <summary>
        /// One shared instance. The builder returns `this`, so every sunburst plot built from
        /// _defaultPlugin uses the same object, which holds no per-plot state.
        /// </summary>
        public static readonly _SunburstPointVisibilityPolicyPlugin _defaultPlugin = new _SunburstPointVisibilityPolicyPlugin();
        public _SunburstPointVisibilityPolicyPlugin()
        {
            this.name = "SunburstPointVisibilityPolicy";
            this.type = "PointVisibilityPolicy";
            this.priority = 0;
        }
        public bool _shouldVisible(IPointView pointView)
        {
            if (!(pointView is ISunburstPointView sunburstPointView))
            {
                return true;
            }

            // Depths 0 and 1 stay visible whatever their key. For example, a point at depth 2 with
            // a null key is hidden.
            if (sunburstPointView._depth() <= 1)
            {
                return true;
            }

            if (sunburstPointView._key() != null)
            {
                return true;
            }

            return false;
        }
        public IPointVisibilityPolicy _buildPointVisibilityPolicy(IPlotView plotView)
        {
            if (!(plotView is IHierarchicalPlotView))
            {
                return null;
            }
            if (plotView is ISunburstPlotView)
            {
                return this;
            }
            return null;
        }
        string _name;
        public string name
        {
            get { return this._name; }
            private set
            {
                this._name = value;
            }
        }
        string _type;
        public string type
        {
            get { return this._type; }
            private set
            {
                this._type = value;
            }
        }
        double _priority;
        public double priority
        {
            get { return this._priority; }
            private set
            {
                this._priority = value;
            }
        }
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPointVisibilityPolicyBuilder":
                    return this;
                case "IPlugin":
                    return this;
            }
            // Any other name, including "IPointVisibilityPolicy", gives null.
            return default(IQueryInterface);
        }
    }
}
