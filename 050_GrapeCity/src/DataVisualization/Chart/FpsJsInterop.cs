/*
 * Two legend-item rules sort waterfall chart points into falling and rising groups. Each rule's
 * conformity test rejects points that are not cartesian, are marked "Total", or have no display
 * value, and then compares the point's value with its previous value. For any other point exactly
 * one rule matches, because Decrease uses less-than and Increase uses greater-or-equal. buildRule
 * returns the rule object itself only when asked for its own ruleType, and queryInterface exposes
 * it under three interface names.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DecreaseRule : ICustomLegendItemRule, ICustomLegendItemRuleBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; because buildRule returns the object it is called on, building through
        /// this instance always yields this same object rather than a new one.
        /// </summary>
        public static readonly _DecreaseRule _defaultPlugin = new _DecreaseRule();

        public _DecreaseRule()
        {
            this.name = "LegendItemRule";
            this.type = "LegendItemRule";
            this.priority = 0.0;
        }

        // Properties
        public string ruleType
        {
            get { return "Decrease"; }
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public bool conformity(IPointView pointView)
        {
            if (!(pointView is ICartesianPointView))
            {
                return false;
            }
            ICartesianPointView view = pointView as ICartesianPointView;
            if (view._getWaterfallPointType() == "Total")
            {
                return false;
            }
            INumberStackValue value = view._getDisplayValue();
            if (value == null)
            {
                return false;
            }
            double? nullable = value.value;
            // A missing value counts as 0.
            double num = nullable.HasValue ? nullable.Value : 0.0;
            nullable = value.previous;
            // With no previous value the point is compared against zero, so a value of -3 with no
            // previous is a decrease.
            if (!nullable.HasValue)
            {
                return num < 0.0;
            }
            // Example: value 5 and previous 8 gives 5 < 8, a decrease; equal values are not a
            // decrease.
            return num < nullable.Value;
        }

        public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
        {
            if (type == this.ruleType)
            {
                return this;
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Any other name, including IQueryInterface itself, yields null.
            if (name == "ICustomLegendItemRule"
                || name == "ICustomLegendItemRuleBuilder"
                || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }

    public class _IncreaseRule : ICustomLegendItemRule, ICustomLegendItemRuleBuilder, IQueryInterface, IPlugin
    {
        public static readonly _IncreaseRule _defaultPlugin = new _IncreaseRule();

        public _IncreaseRule()
        {
            this.name = "LegendItemRule";
            this.type = "LegendItemRule";
            this.priority = 0.0;
        }

        // Properties
        public string ruleType
        {
            get { return "Increase"; }
        }

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        public bool conformity(IPointView pointView)
        {
            if (!(pointView is ICartesianPointView))
            {
                return false;
            }
            ICartesianPointView view = pointView as ICartesianPointView;
            if (view._getWaterfallPointType() == "Total")
            {
                return false;
            }
            INumberStackValue value = view._getDisplayValue();
            if (value == null)
            {
                return false;
            }
            double? nullable = value.value;
            double num = nullable.HasValue ? nullable.Value : 0.0;
            nullable = value.previous;
            if (!nullable.HasValue)
            {
                // Ties count as an increase: with both value and previous missing, 0 >= 0 makes
                // the point an increase.
                return num >= 0.0;
            }
            // Example: value 8 and previous 5 gives an increase, and so do value 5 and previous 5.
            return num >= nullable.Value;
        }

        public ICustomLegendItemRule buildRule(IPlotDefinition plotDefinition, string type)
        {
            // Any other type string, including null, yields null.
            if (type == this.ruleType)
            {
                return this;
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ICustomLegendItemRule"
                || name == "ICustomLegendItemRuleBuilder"
                || name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }
}
