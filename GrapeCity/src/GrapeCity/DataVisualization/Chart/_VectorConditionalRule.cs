/*
 * Tests a chart point against a compound condition. The constructor splits the text into parts and
 * gets the default calculation engine with this object as its proxy. evaluate stores the point for
 * getIdentityValue and sends each part the point cannot resolve as a binding to the engine. It
 * stops once resultCallback records a null or false result.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VectorConditionalRule : ICalculationEngineProxy
    {
        public _VectorConditionalRule(string condition, PluginCollection pluginCollection = null)
        {
            
            var plugins = new List<IConfigPluginOption>();
            this.calculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default", this, plugins, pluginCollection);
            this.conditions = this.SplitConditions(condition);
        }


        protected IPointView _current()
        {
            return this.currentPoint;
        }

        public bool evaluate(IPointView context) {
            // Reset on each call; with no engine or no parts, the rule matches.
            this.isMatched = true;
            if (this.calculationEngine != null)
            {
                this.currentPoint = context;
                foreach (string text in this.conditions) {
                    if (!this.isMatched)
                    {
                        break;
                    }
                    // Parts that resolve to a non-null value on the point are not evaluated.
                    if (this.getIdentityValue(text) == null)
                    {
                        this.calculationEngine.evaluate("CONDITION", text);
                    }
                }
            }
            return this.isMatched;
        }

        private List<string> SplitConditions(string condition) {
            List<string> list = new List<string>();
            // Wrapping makes the outer brackets split off: "[a>1].[b<2]" becomes
            // "].[a>1].[b<2].[", which gives empty ends, dropped below, plus "a>1" and "b<2".
            foreach (string part in ("]." + condition + ".[").split("].[")) {
                string trimmed = part.trim();
                if (trimmed != null && trimmed != "")
                {
                    // Adds the untrimmed part; the trim only filters out blank ones.
                    list.push(part);
                }
            }
            return list;
        }

        public bool isIdentityExpression(string expression)
        {
            return true;
        }

        public object getIdentityValue(string identity)
        {
            IPointView current = this._current();
            try
            {
                _AnyValueBinding binding = new _AnyValueBinding(identity);
                // Reads from the point's item first and falls back to the point itself. Any
                // exception, including a missing current point, yields null.
                object value = binding._getValue(current.item);
                if (value == null)
                {
                    value = binding._getValue(current);
                }
                return value;
            }
            catch
            {
            }
            return null;
        }

        public void resultCallback(object result)
        {
            if (result == null || !(bool)result)
            {
                this.isMatched = false;
            }
        }

        private readonly ICalculationEngine calculationEngine;
        private readonly List<string> conditions;
        private IPointView currentPoint;
        private bool isMatched = true;
    }
}
