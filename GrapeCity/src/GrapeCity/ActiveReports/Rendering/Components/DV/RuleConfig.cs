/*
 * Wraps a chart rule and its rule properties from the page-report model for the rendering layer's
 * IRule and IRuleProperty interfaces. RuleConfig exposes the rule's name and returns its condition
 * as an unevaluated ExpressionInfo. On first access to Properties, it wraps each model
 * RuleProperty in a RulePropertyConfig that shares the same expression evaluator. Each property's
 * Value is evaluated only when it is read.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using System;
using System.Linq;
using Cfg = GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    public class RuleConfig : IRule
    {
        private IItemCollection<IRuleProperty> _properties;
        private readonly Cfg.Rule _rule;
        private IExpressionEvaluatorService _expressionEvaluator;

        public RuleConfig(Cfg.Rule rule, IExpressionEvaluatorService expressionEvaluator)
        {
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _rule = rule ?? throw new ArgumentNullException(nameof(rule));
        }

        public string Name => _rule.Name;

        /// <summary>
        /// The condition is handed back as an expression object; this class never evaluates it.
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Condition => _rule.Condition;

        /// <summary>
        /// The projection runs once and the resulting collection is cached. Rule properties added
        /// to the model afterwards are not reflected.
        /// </summary>
        public IItemCollection<IRuleProperty> Properties => _properties ?? (_properties = _rule.RuleProperties.Select(a => new RulePropertyConfig(a, _expressionEvaluator)).ToItemCollection());
    }

    public class RulePropertyConfig : IRuleProperty
    {
        private readonly Cfg.RuleProperty _property;
        private IExpressionEvaluatorService _expressionEvaluator;

        public RulePropertyConfig(Cfg.RuleProperty property, IExpressionEvaluatorService expressionEvaluator)
        {
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _property = property ?? throw new ArgumentNullException(nameof(property));
        }

        public TargetProperty TargetProperty => _property.TargetProperty;

        /// <summary>
        /// The non-generic evaluation returns an untyped object, re-evaluated on every read.
        /// Converting it to the type the target property needs is left to the reader.
        /// </summary>
        public object Value => _expressionEvaluator.Evaluate(_property.Value);
    }
}
