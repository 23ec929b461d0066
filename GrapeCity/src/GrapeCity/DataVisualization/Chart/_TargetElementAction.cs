/*
 * Applies conditional-formatting rule actions to chart views. A target element action goes through
 * the configured properties of a rule action, evaluates any value written as "=expression" with a
 * calculation engine, and writes the result onto the target view by property path. The action is
 * also the engine's proxy: identity expressions inside a formula are resolved against the current
 * target, and the engine's result comes back through resultCallback into a shared field. The
 * series variant only targets the "Group" element and converts color, style color and line aspect
 * values before falling back to generic path binding. Rule expressions resolve "current..." paths,
 * first replacing bracketed "current." sub-expressions with their evaluated values.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
    public class _TargetElementAction<TView> : ITargetElementAction<TView>, ICalculationEngineProxy where TView : IView {
        public _TargetElementAction(Options.IRuleActionOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) {
            this._option = option;
            // The action passes itself as the proxy, so the "Default" engine calls back into
            // isIdentityExpression, getIdentityValue and resultCallback on this instance.
            this._calculationEngine = _BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default", this, pluginOptions, pluginCollction);
        }

        public void _apply(TView target) {
            {
                // Stored before any evaluation so that getIdentityValue resolves identities
                // against this view and not a previous target.
                this._target = target;
                foreach (var property in this._option.properties) {
                    var value = property.value;
                    if (TypeScript.Functions.TypeOf(property.value) == "string") {
                        var text = _AnyTypeUtility._toStringOrNull(property.value);
                        // Matches optional leading whitespace, "=", then at least one character.
                        // Strings without a leading "=" are assigned as literal text.
                        var regexp = new TypeScript.RegExp(@"^\s*(?!\\)=\s*.+", "");
                        var match = regexp.exec(text);
                        if (match != null) {
                            // Trims the match and drops its first character. For example, "  =A+1"
                            // becomes "=A+1" and then "A+1".
                            text = TypeScript.StringExtension.substring(_EscapedCharacterStringUtility._trim(TypeScript.ArrayExtension.get((List<string>)match, 0)), 1.0);
                            if (this._calculationEngine != null) {
                                // Cleared first because _result is read right after evaluate. A
                                // result that resultCallback rejects then yields null instead of
                                // the previous property's value.
                                this._result = null;
                                this._calculationEngine.evaluate("EXPRESSION", text);
                                value = this._result;
                            }
                        }
                    }

                    // If no engine was built, a formula string is assigned unchanged as text.
                    this._assign(target, property.name, value);
                }
            }
        }

        /// <summary>
        /// The default assignment writes through a generic path binding. Subclasses override it to
        /// convert typed values first.
        /// </summary>
        protected virtual void _assign(TView target, string name, object value) {
            {
                var binding = new _AnyValueBinding(name);
                binding._setValue(target, value);
            }
        }

        /// <summary>
        /// An expression counts as an identity only when the default rule expression builder can
        /// parse it.
        /// </summary>
        public bool isIdentityExpression(string expression) {
            if (((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(expression) == null) {
                return (false);
            }

            return true;
        }

        public object getIdentityValue(string identity) {
            var identityValue = ((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(identity)._evaluate(this._target);
            // CSS colors are unwrapped to their color value so the engine receives a plain value
            // instead of the color object.
            if (((((identityValue != null) && ((object)identityValue is ICssColor))))) {
                identityValue = (identityValue as ICssColor).color;
            }

            return identityValue;
        }

        /// <summary>
        /// Only string, number, boolean and Date results are kept. Any other type sets _result to
        /// null, which then gets assigned to the property.
        /// </summary>
        public void resultCallback(object result) {
            {
                var typeName = TypeScript.Functions.TypeOf(result);
                switch (typeName) {
                    case "string":
                    case "number":
                    case "boolean":
                        this._result = result;
                        return;
                }

                if (((result is TypeScript.Date))) {
                    this._result = result as TypeScript.Date;
                }
                else {
                    this._result = null;
                }
            }
        }

        /// <summary>
        /// Values that are already pattern, gradient or CSS colors pass through as they are.
        /// Anything else is converted to a color option first and then built into a color.
        /// </summary>
        protected IColor _parseColorValue(object value) {
            if (((value == null))) {
                return (null);
            }
            else if (((value is IPatternColor))) {
                return (IColor)(value);
            }
            else if (((value is IRadialGradientColor))) {
                return (IColor)(value);
            }
            else if (((value is ILinearGradientColor))) {
                return (IColor)(value);
            }
            else if (((value is ICssColor))) {
                return (IColor)(value);
            }
            else {
                return _OptionUtility._colorFromOption(_CastExtension.toColorOptionOrNull(value));
            }
        }

        /// <summary>
        /// Unlike _parseColorValue, this returns the option form, which the series style properties
        /// expect.
        /// </summary>
        protected IColorOption _parseColorOptionValue(object value) {
            if (((value == null))) {
                return (null);
            }
            else {
                return _CastExtension.toColorOptionOrNull(value);
            }
        }

        private readonly Options.IRuleActionOption _option;
        private readonly ICalculationEngine _calculationEngine;
        private TView _target;
        private object _result;
    }

    public class _SeriesConditionalFormattingRule : _ConditionalFormattingRule<ISeriesView> {
        public _SeriesConditionalFormattingRule(Options.IRuleOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null) : base(option, pluginOptions, pluginCollection) {
        }

        protected override ISeriesView _findActionTarget(Options.IRuleActionOption option) {
            // Only the "Group" target maps to the current series view. Every other target yields
            // null.
            if (((option.targetElement == "Group"))) {
                return this._current();
            }
            else {
                return null;
            }
        }

        protected override ITargetElementAction<ISeriesView> _createTargetElementAction(Options.IRuleActionOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) {
            return new _SeriesTargetElementAction(option, pluginOptions, pluginCollction);
        }
    }

    public class _SeriesTargetElementAction : _TargetElementAction<ISeriesView> {
        public _SeriesTargetElementAction(Options.IRuleActionOption option, List<Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction) {
        }

        protected override void _assign(ISeriesView target, string name, object value) {
            {
                // Targets that are not series configurations are skipped, so nothing is assigned,
                // not even through the generic binding.
                if (!((object)target is ISeriesConfig)) {
                    return;
                }

                var seriesConfig = (object)target as ISeriesConfig;
                var color = default(IColor);
                // Each color name is converted before assignment. The early return keeps the raw
                // value from also being written by the generic binding below.
                switch (name) {
                    case "color":
                        color = _parseColorValue(value);
                        seriesConfig.color = color;
                        return;
                    case "style.stroke":
                        IColorOption stroke;
                        stroke = _parseColorOptionValue(value);
                        seriesConfig.style.stroke = stroke;
                        return;
                    case "style.fill":
                        IColorOption fill;
                        fill = _parseColorOptionValue(value);
                        seriesConfig.style.fill = fill;
                        return;
                    case "style.backgroundColor":
                        IColorOption backgroundColor;
                        backgroundColor = _parseColorOptionValue(value);
                        seriesConfig.style.backgroundColor = backgroundColor;
                        return;
                    case "style.symbolStroke":
                        IColorOption symbolStroke;
                        symbolStroke = _parseColorOptionValue(value);
                        seriesConfig.style.symbolStroke = symbolStroke;
                        return;
                    case "style.symbolFill":
                        IColorOption symbolFill;
                        symbolFill = _parseColorOptionValue(value);
                        seriesConfig.style.symbolFill = symbolFill;
                        return;
                }

                // lineAspect is handled only for line and area series. A value that cannot be
                // converted leaves the setting unchanged, and the method still returns without
                // falling back to the generic binding.
                if (((object)target is ILineAreaSeriesConfig) && name == "lineAspect") {
                    var lineAreaConfig = (object)target as ILineAreaSeriesConfig;
                    var lineAspect = this._toLineAspectValue(value);
                    if (lineAspect.HasValue) {
                        lineAreaConfig.lineAspect = _NativeExtension._enumValueToEnum<Options.LineAspect>(lineAspect.Value, typeof(Options.LineAspect));
                    }

                    return;
                }

                {
                    // All remaining names, including lineAspect on other series types, go through
                    // the generic path binding with the unconverted value.
                    var binding = new _AnyValueBinding(name);
                    binding._setValue(target, value);
                }
            }
        }

        /// <summary>
        /// Accepts a number or a string naming a LineAspect value. Any other type, or an unknown
        /// value, gives null.
        /// </summary>
        private int? _toLineAspectValue(object value) {
            if (TypeScript.Functions.TypeOf(value) == "number") {
                return _AnyTypeExtension._toEnumValueOrNull((double)value, typeof(Options.LineAspect));
            }

            if (TypeScript.Functions.TypeOf(value) == "string") {
                return _AnyTypeExtension._toEnumValueOrNull((string)value, typeof(Options.LineAspect));
            }

            return null;
        }
    }

    /// <summary>
    /// Resolves "current"-rooted property paths against a view. Bracketed sub-expressions are
    /// resolved by the supplied builder.
    /// </summary>
    public class _RuleExpression : IRuleExpression {
        public _RuleExpression(string expression, IRuleExpressionBuilder subRuleExpressionBuilder) {
            _expression = expression;
            this._subRuleExpressionBuilder = subRuleExpressionBuilder;
        }

        protected virtual IBinding<object> _getBinding(string path) {
            return new _AnyValueBinding(path);
        }

        public string _expression {
            get {
                return this._expressionText;
            }

            private set {
                this._expressionText = value;
            }
        }

        public object _evaluate(IView current) {
            if (current == null) {
                return null;
            }

            var expression = _expression;
            // The bare word "current" returns the view itself, with no binding.
            if (expression == "current") {
                return current;
            }

            // Finds bracketed sub-expressions such as "[current.index]". Each one is evaluated and
            // replaced with its value. If current.index evaluates to 3,
            // "current.items[current.index]" becomes "current.items[3]".
            var pattern = new TypeScript.RegExp(@"\[\s*current\..+\s*\]", "g");
            TypeScript.RegExpArray match;
            while ((match = pattern.exec(_expression)) != null) {
                var matchText = TypeScript.ArrayExtension.get((List<string>)match, 0);
                var subText = TypeScript.StringExtension.substring(matchText, 1.0, matchText.Length - 1);
                var subExpression = this._subRuleExpressionBuilder.build(subText);
                if (subExpression == null) {
                    // A sub-expression the builder cannot parse is left in the text as it is.
                    continue;
                }

                var result = subExpression._evaluate(current);
                var resultText = "";
                if (TypeScript.Functions.TypeOf(result) == "number") {
                    resultText = TypeScript.Extensions.toString(result);
                }
                else if (TypeScript.Functions.TypeOf(result) == "string") {
                    resultText = result as string;
                }
                else {
                    // Index values must be numbers or strings. Any other result, including null,
                    // throws instead of producing a malformed path.
                    throw new RuntimeError(ErrorCode.UnexpectedValue, result);
                }

                expression = TypeScript.StringExtension.replace(expression, matchText, "[" + resultText + "]");
            }

            // A leading chain of previous/next steps is checked first. For
            // "current.previous.value", the path "previous" is read, and if there is no previous
            // view the method returns null instead of reading "value" from nothing.
            var navigationPattern = new TypeScript.RegExp(@"^current(\.((previous)|(next)))+", "");
            var navigationMatch = navigationPattern.exec(expression);
            if (navigationMatch != null && this._getBinding(TypeScript.StringExtension.substring(TypeScript.ArrayExtension.get((List<string>)navigationMatch, 0), 8.0))._getValue(current) == null) {
                return null;
            }

            // Removes the eight-character "current." prefix and binds the rest, so "current.value"
            // reads the path "value".
            return this._getBinding(TypeScript.StringExtension.substring(expression, 8.0))._getValue(current);
        }

        private readonly IRuleExpressionBuilder _subRuleExpressionBuilder;
        private string _expressionText;
    }
}
