/*
 * Evaluates a rule's condition against a view and, when it yields true, applies each of the rule's
 * actions to a target view. The constructor builds the "Default" calculation engine only when the
 * option has a non-empty condition and at least one action, and passes the rule itself as the
 * engine's proxy. _evaluate records the view as current and hands the condition to the engine. The
 * proxy methods resolve identities against that view, and resultCallback applies the actions.
 * _currentView is shared state, so identity lookups and action targets use whichever view the last
 * _evaluate call set.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ConditionalFormattingRule<TView> : IConditionalFormattingRule,ICalculationEngineProxy where TView:IView
    {
        readonly List<IConfigPluginOption> _pluginOptions;
        readonly ICalculationEngine _propertyValueCalculationEngine;
        readonly PluginCollection _pluginCollction;

        public _ConditionalFormattingRule(IRuleOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            _option = option;
            _pluginOptions = pluginOptions;
            _pluginCollction = pluginCollction;

            // Without a condition or without actions the engine stays null, which turns _evaluate
            // into a no-op for this rule.
            if (option.condition != null && option.condition.Length > 0 && option.actions != null && option.actions.Count > 0)
            {
                _propertyValueCalculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default", this, pluginOptions, pluginCollction);
            }
            else
            {
                _propertyValueCalculationEngine = null;
            }
        }

        TView _currentView;
        protected TView _current()
        {
            return _currentView;
        }

        public void _applyActions()
        {
            foreach (var action in _option.actions)
            {
                var target = _findActionTarget(action);

                // A null target skips only this action; the remaining actions are still applied.
                if (target != null)
                {
                    _createTargetElementAction(action,_pluginOptions, _pluginCollction)._apply(target);
                }
            }
        }

        protected virtual TView _findActionTarget(IRuleActionOption option)
        {
            return _current();
        }

        protected virtual ITargetElementAction<TView> _createTargetElementAction(IRuleActionOption option, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            return new _TargetElementAction<TView>(option, pluginOptions, pluginCollction);
        }

        public IRuleOption _option { get; private set; }

        public void _evaluate(IView context)
        {
            if (_propertyValueCalculationEngine != null)
            {
                // Set before evaluation because getIdentityValue and _findActionTarget read it
                // through _current(); the cast throws if the context is not a TView.
                _currentView = (TView)context;

                _propertyValueCalculationEngine.evaluate("CONDITION", _option.condition);
            }
        }

        public virtual bool isIdentityExpression(string expression)
        {
            // An expression counts as an identity whenever the default rule expression builder can
            // build something from it.
            if (_RuleExpressionBuilder._defaultBuilder().build(expression) != null)
            {
                return true;
            }

            return false;
        }

        public virtual object getIdentityValue(string identity)
        {
            return _RuleExpressionBuilder._defaultBuilder().build(identity)._evaluate(_current());
        }

        public void resultCallback(object result)
        {
            // A null result is ignored, and only true applies the actions; a non-null value that
            // is not a bool throws on the cast.
            if (result != null)
            {
                if ((bool)result)
                {
                    _applyActions();
                }
            }
        }
    }
}
