/*
 * Implements conditional formatting rules that apply their actions to a view when the rule's
 * condition evaluates true for it. A rule builds a calculation engine only when it has both a
 * condition and actions, and passes itself to that engine as its proxy. _evaluate stores the view
 * and then evaluates the condition. A true result in resultCallback runs _applyActions, where each
 * action picks a target through _findActionTarget and is applied by an object from
 * _createTargetElementAction. The point subclasses limit targets to data points and convert
 * assigned values according to the property path before setting them.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Point-level rule: only actions whose target element is "DataPoint" apply, and a point view
    /// that exposes IModelProxy gets a point-specific action object.
    /// </summary>
    public class _PointConditionalFormattingRule : _ConditionalFormattingRule<IPointView>
    {
        public _PointConditionalFormattingRule(
            Options.IRuleOption option,
            List<Options.IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollection = null)
            : base(option, pluginOptions, pluginCollection)
        {
        }

        protected override IPointView _findActionTarget(Options.IRuleActionOption option)
        {
            // Any other target element yields null, and _applyActions then skips that action.
            if (option.targetElement == "DataPoint")
            {
                return _current();
            }
            return null;
        }
        
        /// <summary>
        /// Reads a property by path through the point's IModelProxy interface, and returns null
        /// when the point does not expose that interface.
        /// </summary>
        protected PropertyValueResult _getValueFromPoint(IPointView model, string path)
        {
            var ii = model.queryInterface("IModelProxy") as IModelProxy;

            if (ii != null)
            {
                return ii.@get(path, false);
            }

            return null;
        }

        protected override ITargetElementAction<IPointView> _createTargetElementAction(Options.IRuleActionOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            // Queries the view stored by the latest _evaluate call, so this depends on _evaluate
            // having run first, as it has when _applyActions calls it.
            var ii = _current().queryInterface("IModelProxy") as IModelProxy;
            
            if (ii != null)
            {
                return new _PointTargetElementAction(option, ii, pluginOptions, pluginCollction);
            }
            else
            {
                return base._createTargetElementAction(option, pluginOptions, pluginCollction);
            }
        }
    }

    public class _ConditionalFormattingRule<TView> : IConditionalFormattingRule, ICalculationEngineProxy where TView : IView
    {
        private readonly List<Options.IConfigPluginOption> _pluginOptions;
        private readonly PluginCollection _pluginCollection;
        
        /// <summary>
        /// Null when the rule lacks a condition or actions; _evaluate then does nothing, so such a
        /// rule never applies its actions.
        /// </summary>
        private readonly ICalculationEngine _calculationEngine;
        /// <summary>
        /// Set by _evaluate before the condition runs; _current, identity lookups and action
        /// targets all read it.
        /// </summary>
        private TView _view;
        private Options.IRuleOption _optionValue;
        
        public _ConditionalFormattingRule(
            Options.IRuleOption option,
            List<Options.IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollction)
        {
            this._option = option;
            this._pluginOptions = pluginOptions;
            this._pluginCollection = pluginCollction;

            // Needs both a non-empty condition string and at least one action; otherwise no engine
            // is built.
            if (option.condition != null && option.condition.Length > 0 && option.actions != null && option.actions.Count > 0)
            {
                // The rule passes itself as the engine's proxy, so identity checks, identity
                // values and results go through this object's methods.
                this._calculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default", this, pluginOptions, pluginCollction);
            }
            else
            {
                this._calculationEngine = null;
            }
        }
        
        protected TView _current()
        {
            return this._view;
        }

        public void _applyActions()
        {
            // Actions run in the order given in the option, and a new action object is created for
            // each one.
            foreach (var option in this._option.actions)
            {
                TView target = this._findActionTarget(option);
                // A null target skips the action, for example a non-"DataPoint" action in the
                // point subclass.
                if (target != null)
                {
                    this._createTargetElementAction(option, this._pluginOptions, this._pluginCollection)._apply(target);
                }
            }
        }
        
        protected virtual TView _findActionTarget(Options.IRuleActionOption option)
        {
            return _current();
        }

        protected virtual ITargetElementAction<TView> _createTargetElementAction(Options.IRuleActionOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction)
        {
            return new _TargetElementAction<TView>(option, pluginOptions, pluginCollction);
        }
        
        public Options.IRuleOption _option
        {
            get
            {
                return this._optionValue;
            }
            private set
            {
                this._optionValue = value;
            }
        }
        
        public void _evaluate(IView context)
        {
            if (this._calculationEngine != null)
            {
                // The view is stored before evaluation so that identity values and actions read
                // during or after evaluate see this context; the cast requires it to be a TView.
                this._view = (TView)context;
                this._calculationEngine.evaluate("CONDITION", this._option.condition);
            }
        }
        
        /// <summary>
        /// An expression counts as an identity when the default rule expression builder builds a
        /// non-null result from it.
        /// </summary>
        public virtual bool isIdentityExpression(string expression)
        {
            if (((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(expression) != null)
            {
                return true;
            }
            return false;
        }
        
        public virtual object getIdentityValue(string identity)
        {
            // Builds the identity and evaluates it against the current view, so it relies on
            // _evaluate having set the view.
            return ((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(identity)._evaluate(this._current());
        }

        public void resultCallback(object result)
        {
            // A null result applies nothing; any other result is cast to bool, and only true runs
            // the actions.
            if (result == null)
            {
                return;
            }
            if ((bool)result)
            {
                this._applyActions();
            }
        }
    }

    public class _PointTargetElementAction : _TargetElementAction<IPointView>
    {
        public _PointTargetElementAction(
            Options.IRuleActionOption option,
            IModelProxy proxy,
            List<Options.IConfigPluginOption> pluginOptions,
            PluginCollection pluginCollction)
            : base(option, pluginOptions, pluginCollction)
        {
        }
        
        /// <summary>
        /// Picks a conversion by matching the property path, and the first matching pattern wins.
        /// Text paths are set as given, size and shape are parsed and set only when parsing
        /// succeeds, and textStyle.color is set as given. Other color paths become IColor, style
        /// stroke, fill, backgroundColor, symbolStroke and symbolFill become color options, and
        /// anything else is set unchanged.
        /// </summary>
        protected override void _assign(IPointView target, string name, object value)
        {
            var regSize = new RegExp("^\\s*(.+\\.)*size\\s*$", "");
            var regShape = new RegExp("^\\s*(.+\\.)*shape\\s*$", "");
            var regColor = new RegExp("^\\s*(.+\\.)*color\\s*$", "");
            // For example, "style.fill" ends in "fill" rather than "color", so it reaches this
            // pattern and not regColor.
            var regStyleColor = new RegExp("^\\s*(.+\\.)*(style\\.((stroke)|(fill)|(backgroundColor)|(symbolStroke)|(symbolFill)))\\s*$", "");
            var regDataLabelText = new RegExp("^\\s*(.+\\.)*(text\\..+)\\s*$", "");
            var regDataLabelStyleColor = new RegExp("^\\s*(.+\\.)*(textStyle\\.color)\\s*$", "");

            var anyValue = new _AnyValueBinding(name);
            if (regDataLabelText.test(name))
            {
                anyValue._setValue(target, value);
                return;
            }

            double? size;
            if (regSize.test(name))
            {
                size = this._parseSizeValue(value);
                if (size.HasValue)
                {
                    anyValue._setValue(target, size);
                }
                return;
            }

            string symbolShape;
            if (regShape.test(name))
            {
                symbolShape = this._parseSymbolShape(target, value);
                if (symbolShape != null)
                {
                    anyValue._setValue(target, symbolShape);
                }
                return;
            }

            // Checked before regColor because "label.textStyle.color" would also match the color
            // pattern; here it is set unparsed instead of being converted to IColor.
            if (regDataLabelStyleColor.test(name))
            {
                anyValue._setValue(target, value);
                return;
            }

            IColor colorValue;
            if (regColor.test(name))
            {
                colorValue = this._parseColorValue(value);
                anyValue._setValue(target, colorValue);
                return;
            }

            Options.IColorOption colorOption;
            if (regStyleColor.test(name))
            {
                colorOption = this._parseColorOptionValue(value);
                anyValue._setValue(target, colorOption);
                return;
            }

            anyValue._setValue(target, value);
        }

        protected string _parseSymbolShape(IPointView target, object value)
        {
            // Only string names can be looked up, so any other value leaves the shape unassigned.
            if (Functions.TypeOf(value) != "string")
            {
                return null;
            }

            IPointView pointView = _PlotViewModelUtility._toPointView(target);
            if (pointView == null)
            {
                return null;
            }

            // The name is resolved against the symbol definition providers of the point's plot
            // definition, and the value stored is the matched definition's type, not the given
            // name.
            var definition = pointView._getPlotView()._getDefinition()._getSymbolDefinitionProviderList();
            ISymbolDefinition symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithName(definition, value as string);
            if (symbolDefinition == null)
            {
                return null;
            }
            return symbolDefinition.type;
        }
        
        /// <summary>
        /// A null input yields null, so _assign leaves the size untouched; other values are
        /// converted by _CastExtension._toNumberOptionOrNull, whose null result also skips the
        /// assignment.
        /// </summary>
        protected double? _parseSizeValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            return _CastExtension._toNumberOptionOrNull(value, 0d, null, true);
        }
    }
}
