
/*
 * Sorts waterfall-style chart points into "Decrease" and "Increase" legend items by comparing each
 * point's stacked display value with the previous stacked value. Each rule acts as its own
 * builder: buildRule hands back the same instance when asked for its ruleType, and queryInterface
 * exposes it under three interface names. Both rules register with the same PluginName, PluginType
 * and priority 0, so ruleType is the only value that tells them apart.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DecreaseRule : ICustomLegendItemRule, ICustomLegendItemRuleBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// One shared instance is enough, because the only state is the fixed plugin properties set
        /// by the constructor.
        /// </summary>
        public static readonly _DecreaseRule _defaultPlugin = new _DecreaseRule();

        public _DecreaseRule()
        {
            PluginName = "LegendItemRule";
            PluginType = "LegendItemRule";
            priority = 0;
        }

        public string ruleType
        {
            get
            {
                return "Decrease";
            }
        }

        /// <summary>
        /// Points that are not cartesian, that are waterfall "Total" points, or that have no
        /// display value never match. Otherwise a point is a decrease when its stacked value drops
        /// below the previous one, for example 3 after 5.
        /// </summary>
        public bool conformity(IPointView pointView)
        {
            //检查图元素构建的点
            var cartesianPointView = pointView as ICartesianPointView;
            if (cartesianPointView == null)
                return false;
            if (cartesianPointView._getWaterfallPointType() == "Total")
                return false;

            INumberStackValue item = cartesianPointView._getDisplayValue();
            if (item == null)
                return false;
            double? stackValue = item.value;
            // A missing stacked value counts as 0, so it never matches here and always matches the
            // Increase rule.
            double stackValueOf = stackValue.HasValue ? stackValue.Value : 0;
            //获得堆积后当前点值
            double value = stackValueOf;
            //获得前一个点的堆积值

            //没有前一个点的堆积值时，与0比较
            double? previousValue = item.previous;
            // The first point has nothing before it, so it is compared with 0; for example, -2 is
            // a decrease.
            if (previousValue == null)
                return value < 0;
            //检查点值是否满足绘制条件
            return value < previousValue && previousValue != null;
        }

        /// <summary>
        /// plotDefinition is not used. The match on the type string is exact and case-sensitive.
        /// </summary>
        public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
        {
            if (type == ruleType)
            {
                return this;
            }
            return null;
        }

        public string PluginName
        {
            get;
            private set;
        }

        public string PluginType
        {
            get;
            private set;
        }


        public double priority
        {
            get;
            private set;
        }

        #region IQueryInterface
        /// <summary>
        /// Any name other than these three yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICustomLegendItemRule":
                case "ICustomLegendItemRuleBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
        #endregion
    }

    public class _IncreaseRule : ICustomLegendItemRule, ICustomLegendItemRuleBuilder, IQueryInterface, IPlugin
    {
        public static readonly _IncreaseRule _defaultPlugin = new _IncreaseRule();

        public _IncreaseRule()
        {
            PluginName = "LegendItemRule";
            PluginType = "LegendItemRule";
            priority = 0;
        }

        public string ruleType
        {
            get
            {
                return "Increase";
            }
        }

        /// <summary>
        /// This mirrors the Decrease rule with &gt;= instead of &lt;. For any non-NaN value, an
        /// eligible point matches exactly one of the two rules.
        /// </summary>
        public bool conformity(IPointView pointView)
        {
            //检查图元素构建的点
            var cartesianPointView = pointView as ICartesianPointView;
            if (cartesianPointView == null)  
                return false;
            if (cartesianPointView._getWaterfallPointType() == "Total")
                return false;

            INumberStackValue item = cartesianPointView._getDisplayValue();
            if (item == null)
                return false;
            double? stackValue = item.value;
            double stackValueOf = stackValue.HasValue ? stackValue.Value : 0;
            //获得堆积后当前点值
            double value = stackValueOf;
            //获得前一个点的堆积值

            //没有前一个点的堆积值时，与0比较
            double? previousValue = item.previous;
            // The first point counts as an increase when it is 0 or more.
            if (previousValue == null)
                return value >= 0;
            //检查点值是否满足绘制条件
            return value >= previousValue;
        }

        /// <summary>
        /// Returns this same instance only when the type is exactly "Increase".
        /// </summary>
        public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
        {

            if (type== ruleType)
            {
                return this;
            }
            return null;            
        }

        public string PluginName
        {
            get;
            private set;
        }

        public string PluginType
        {
            get;
            private set;
        }

        public double priority
        {
            get;
            private set;
        }

        #region IQueryInterface
        /// <summary>
        /// Names the same three interfaces as the Decrease rule; any other name yields null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICustomLegendItemRule":
                case "ICustomLegendItemRuleBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
        #endregion
    }


}
