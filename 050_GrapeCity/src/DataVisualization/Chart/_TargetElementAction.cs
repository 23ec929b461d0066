/*
 * Applies the property assignments of a conditional-formatting rule action to a chart view, with a
 * specialised path for series views and an evaluator for rule expressions based on "current". For
 * each configured property, _TargetElementAction either assigns the value directly or, when the
 * value is an "=" formula string, evaluates it through a calculation engine first. The engine is
 * given the action itself as its proxy. The proxy methods resolve identities against the view
 * stored by the running _apply call, and _resultValue is cleared before each evaluate call and
 * read after it. _RuleExpression reads paths relative to a current view, filling in bracketed
 * "current..." sub-expressions before the final lookup.
 */
#pragma warning disable CS0252,CS0612,CS0628
using System.Collections.Generic;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Generic rule action that holds a calculation engine and, during _apply, the target view and
    /// the latest evaluation result that the proxy callbacks read and write.
    /// </summary>
    public class _TargetElementAction<TView>:ITargetElementAction<TView>,ICalculationEngineProxy where TView:IView
    {
        readonly IRuleActionOption _option;
        readonly ICalculationEngine _calculationEngine;
        /// <summary>
        /// Set at the start of _apply and read by getIdentityValue, so identity lookups see
        /// whichever view is being formatted.
        /// </summary>
        TView _target;
        /// <summary>
        /// Written by resultCallback and read back after evaluate, carrying the engine's result out
        /// of the call.
        /// </summary>
        object _resultValue;
        public _TargetElementAction(IRuleActionOption option,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollction)
        {
            this._option=option;
            // The engine builder receives this instance as its proxy, which links the engine to
            // isIdentityExpression, getIdentityValue and resultCallback below.
            this._calculationEngine=_BuildInCalculationEngineBuilderCollection._defaultBuildInCalculationEngineBuilders()._calculationEngine("Default",this,pluginOptions,pluginCollction);
        }
        public void _apply(TView target)
        {
            IRuleActionPropertyOption propertyOption=default(IRuleActionPropertyOption);
            object value=default(object);
            string valueExpression=default(string);
            RegExpArray match=default(RegExpArray);
            _target=target;
            foreach (var item in this._option.properties)
            {
                propertyOption=item;
                value=propertyOption.value;
                {
                    valueExpression=_AnyTypeUtility._toStringOrNull(propertyOption.value);
                    // Only strings whose first non-blank character is "=" and that have text after
                    // it count as formulas; a value such as "\=x" fails the match and is assigned
                    // literally.
                    if(TypeScript.Functions.TypeOf(propertyOption.value)=="string"&&(match=(new TypeScript.RegExp(@"^\s*(?!\\)=\s*.+","")).exec(valueExpression))!=null)
                    {
                        // The match is trimmed and its leading "=" is dropped, so "=1+2" becomes
                        // the expression "1+2".
                        valueExpression=StringExtension.substring(_EscapedCharacterStringUtility._trim(ArrayExtension.get((List<string>)match,0)),1);
                    }else
                    {
                        _assign(target,propertyOption.name,value);
                        continue;
                    }
                }
                // Without an engine, value still holds the raw formula string, and that string is
                // what gets assigned.
                if(this._calculationEngine!=null)
                {
                    // Clearing first keeps a result from an earlier property from leaking into
                    // this one if the engine reports nothing.
                    this._resultValue=null;
                    this._calculationEngine.evaluate("EXPRESSION",valueExpression);
                    value=this._resultValue;
                }
                _assign(target,propertyOption.name,value);
            }
        }
        /// <summary>
        /// By default the property name is treated as a binding path into the view; subclasses can
        /// intercept specific names.
        /// </summary>
        protected virtual void _assign(TView target,string name,object value)
        {
            _AnyValueBinding accessPath=new _AnyValueBinding(name);
            accessPath._setValue(target,value);
        }
        /// <summary>
        /// An identity counts as known exactly when the rule expression builder can build an
        /// expression from it.
        /// </summary>
        public bool isIdentityExpression(string expression)
        {
            if(((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(expression)!=null)
            {
                return true;
            }else
            {
                return false;
            }
        }
        public object getIdentityValue(string identity)
        {
            // The expression is evaluated against the view saved by _apply, so this is meaningful
            // only during an _apply call.
            object value=((IRuleExpressionBuilder)_RuleExpressionBuilder._defaultBuilder()).build(identity)._evaluate(this._target);
            // CSS color objects are unwrapped to their color value before being handed back.
            if(value is ICssColor)
            {
                value=((ICssColor)(value)).color;
            }
            return value;
        }
        /// <summary>
        /// Only string, number, boolean and Date results are kept; any other kind resets the result
        /// to null, so the property is then assigned null.
        /// </summary>
        public void resultCallback(object result)
        {
            switch (TypeScript.Functions.TypeOf(result))
            {
                case "string":
                    this._resultValue=result;
                    return;
                case "number":
                    this._resultValue=result;
                    return;
                case "boolean":
                    this._resultValue=result;
                    return;
                default:
                    if(result is Date)
                    {
                        this._resultValue=result;
                        return;
                    }else
                    {
                        this._resultValue=null;
                    }
                    break;
            }
        }
        /// <summary>
        /// A null stays null and objects that are already colors pass through unchanged; anything
        /// else is converted to a color option and then to a color.
        /// </summary>
        protected IColor _parseColorValue(object value)
        {
            if(value==null)
            {
                return null;
            }
            if(value is ICssColor||value is ILinearGradientColor||value is IRadialGradientColor||value is IPatternColor)
            {
                return (IColor)value;
            }
            return _OptionUtility._colorFromOption(_CastExtension.toColorOptionOrNull(value));
        }
        /// <summary>
        /// Like _parseColorValue but stops at the option form, which the series style properties
        /// take.
        /// </summary>
        protected IColorOption _parseColorOptionValue(object value)
        {
            if(value==null)
            {
                return null;
            }
            return _CastExtension.toColorOptionOrNull(value);
        }
    }
    /// <summary>
    /// Series rule whose actions target the current series view.
    /// </summary>
    public class _SeriesConditionalFormattingRule:_ConditionalFormattingRule<ISeriesView>
    {
        public _SeriesConditionalFormattingRule(IRuleOption option,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollection=null):base(option,pluginOptions,pluginCollection)
        {
        }
        /// <summary>
        /// Only the "Group" target element resolves, to the current series; any other target yields
        /// null.
        /// </summary>
        protected override ISeriesView _findActionTarget(IRuleActionOption option)
        {
            if(option.targetElement=="Group")
            {
                return this._current();
            }
            return null;
        }
        protected override ITargetElementAction<ISeriesView> _createTargetElementAction(IRuleActionOption option,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollction)
        {
            return new _SeriesTargetElementAction(option,pluginOptions,pluginCollction);
        }
    }
    public class _SeriesTargetElementAction:_TargetElementAction<ISeriesView>
    {
        public _SeriesTargetElementAction(IRuleActionOption option,List<IConfigPluginOption> pluginOptions,PluginCollection pluginCollction):base(option,pluginOptions,pluginCollction)
        {
        }
        /// <summary>
        /// Color and line-aspect names are converted to typed values before assignment; unlisted
        /// names fall through to the generic path binding.
        /// </summary>
        protected override void _assign(ISeriesView target,string name,object value)
        {
            ISeriesConfig seriesConfigObject=default(ISeriesConfig);
            ILineAreaSeriesConfig lineAreaSeriesConfigObject=default(ILineAreaSeriesConfig);
            int? lineAspect=default(int?);
            IColor color=default(IColor);
            IColorOption colorOption=default(IColorOption);
            IColorOption colorOption1=default(IColorOption);
            IColorOption colorOption2=default(IColorOption);
            IColorOption colorOption3=default(IColorOption);
            IColorOption colorOption4=default(IColorOption);
            // A view that is not a series config is left untouched, and no property is written.
            if(!(target is ISeriesConfig))
            {
                return;
            }
            seriesConfigObject=(ISeriesConfig)(target);
            switch (name)
            {
                case "color":
                    color=_parseColorValue(value);
                    seriesConfigObject.color=color;
                    return;
                case "lineAspect":
                    // On a series that is not line or area, "lineAspect" breaks out of the switch
                    // and is written through the generic binding instead.
                    if (target is ILineAreaSeriesConfig)
                    {
                        lineAreaSeriesConfigObject=(ILineAreaSeriesConfig)(target);
                        lineAspect=this._toLineAspectOrNull(value);
                        // A value that cannot be converted leaves the existing line aspect
                        // unchanged.
                        if(lineAspect!=null)
                        {
                            lineAreaSeriesConfigObject.lineAspect=_NativeExtension._enumValueToEnum<LineAspect>(lineAspect.Value,typeof(LineAspect));
                        }
                        return;
                    }
                    break;
                case "style.backgroundColor":
                    colorOption=_parseColorOptionValue(value);
                    seriesConfigObject.style.backgroundColor=colorOption;
                    return;
                case "style.fill":
                    colorOption1=_parseColorOptionValue(value);
                    seriesConfigObject.style.fill=colorOption1;
                    return;
                case "style.stroke":
                    colorOption2=_parseColorOptionValue(value);
                    seriesConfigObject.style.stroke=colorOption2;
                    return;
                case "style.symbolFill":
                    colorOption3=_parseColorOptionValue(value);
                    seriesConfigObject.style.symbolFill=colorOption3;
                    return;
                case "style.symbolStroke":
                    colorOption4=_parseColorOptionValue(value);
                    seriesConfigObject.style.symbolStroke=colorOption4;
                    return;
            }
            {
                // Reached for names not handled above and for "lineAspect" on series that are not
                // line or area.
                _AnyValueBinding accessPath=new _AnyValueBinding(name);
                accessPath._setValue(target,value);
            }
        }
        /// <summary>
        /// Strings and numbers are mapped onto LineAspect values; any other type, or an unmatched
        /// value, gives null.
        /// </summary>
        private int? _toLineAspectOrNull(object v)
        {
            switch (TypeScript.Functions.TypeOf(v))
            {
                case "string":
                    return _AnyTypeExtension._toEnumValueOrNull((string)(v),typeof(LineAspect));
                case "number":
                    return _AnyTypeExtension._toEnumValueOrNull((double)(v),typeof(LineAspect));
            }
            return default(int?);
        }
    }
    /// <summary>
    /// Holds one rule expression text and resolves it against a view, using the sub-builder for
    /// bracketed parts.
    /// </summary>
    public class _RuleExpression:IRuleExpression
    {
        readonly IRuleExpressionBuilder _subRuleExpressionBuilder;
        string _Expression;
        public _RuleExpression(string expression,IRuleExpressionBuilder subRuleExpressionBuilder)
        {
            _expression=expression;
            _subRuleExpressionBuilder=subRuleExpressionBuilder;
        }
        protected virtual IBinding<object> _getBinding(string path)
        {
            return new _AnyValueBinding(path);
        }
        public string _expression
        {
            get
            {
                return this._Expression;
            }
            private set
            {
                this._Expression=value;
            }
        }
        /// <summary>
        /// Returns null for a null view and the view itself for "current"; otherwise it resolves
        /// bracketed sub-expressions and then reads the path after "current.".
        /// </summary>
        public object _evaluate(IView current)
        {
            string exp=default(string);
            // Matches a "current" prefix followed by one or more ".previous" or ".next" steps.
            RegExp r=new RegExp(@"^current(\.((previous)|(next)))+","");
            RegExpArray matched=default(RegExpArray);
            RegExpArray matched1=default(RegExpArray);
            IRuleExpression builder=default(IRuleExpression);
            object value=default(object);
            string str=default(string);
            if(current==null)
            {
                return null;
            }
            exp=this._expression;
            if(exp=="current")
            {
                return current;
            }
            // Global regex that finds bracketed "[current...]" parts; exec on the unchanged
            // expression text moves forward through successive matches.
            RegExp r1=new RegExp(@"\[\s*current\..+\s*\]","g");
            while((matched1=r1.exec(this._expression))!=null)
            {
                // Drops the surrounding brackets, so "[current.index]" becomes "current.index".
                string builderExp=StringExtension.substring(ArrayExtension.get((List<string>)matched1,0),1,ArrayExtension.get((List<string>)matched1,0).Length-1);
                builder=this._subRuleExpressionBuilder.build(builderExp);
                if(builder==null)
                {
                    // If the builder cannot build the inner text, that bracket is left as written.
                    continue;
                }
                value=builder._evaluate(current);
                // An index must come out as a number or a string; any other value raises
                // UnexpectedValue.
                switch (TypeScript.Functions.TypeOf(value))
                {
                    case "number":
                        str=Extensions.toString(value);
                        break;
                    case "string":
                        str=value as string;
                        break;
                    default:
                        throw new RuntimeError(ErrorCode.UnexpectedValue,new object[]{value});
                }
                // For example, "current.values[current.index]" with an index of 2 becomes
                // "current.values[2]".
                exp=StringExtension.replace(
                    exp,
                    ArrayExtension.get((List<string>)matched1,0),
                    "["+str+"]"
                );
            }
            // When the path walks to a previous or next view, that view is checked first, so a
            // missing neighbour returns null rather than reading past it.
            if((matched=r.exec(exp))!=null)
            {
                // Removing the first 8 characters strips "current.", so "current.previous" leaves
                // the binding path "previous".
                string substr=StringExtension.substring(ArrayExtension.get((List<string>)matched,0),8);
                if(this._getBinding(substr)._getValue(current)==null)
                {
                    return null;
                }
            }
            // The remaining path is read from the view, so "current.name" reads "name".
            return this._getBinding(StringExtension.substring(exp,8))._getValue(current);
        }
    }
}
