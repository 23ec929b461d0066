/*
 * Provides a data scope for report rendering whose field values are held in a DataTree scope, and
 * derives the next scope when row numbers advance. Evaluate returns a stored value when the
 * expression is one of the content's fields and otherwise evaluates it against the evaluation
 * context. IncreaseRowNumber copies the scope's values, adds one to every RowNumber aggregate, and
 * re-evaluates any other field that uses RowNumber with those calls replaced by constants. The
 * aggregates it found are kept on the new scope, so a later call on that scope also finds them.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class DataScope2 : IDataScopeInternal
    {
        /// <summary>
        /// Row aggregates carried over from the scope this one was derived from; null for scopes
        /// built with the public constructor.
        /// </summary>
        private readonly IEnumerable<ExpressionInfo> preloadedAggregates;

        /// <summary>
        /// Returns the source itself when it has no row aggregates; otherwise returns a new scope
        /// with the same name, parents, context, content and Id, but with updated values.
        /// </summary>
        public static IDataScopeInternal IncreaseRowNumber(IDataScopeInternal source)
        {
            var scope = source.Scope;
            var dst = scope.Values.ToArray();
            var rowNumbers = new Dictionary<ExpressionInfo, int>();

            // Distinct is needed because the same aggregate can come from several fields and from
            // the preloaded list; the query is deferred, so it reads the source's fields each time
            // it is enumerated.
            var rowAggregates = GetRowAggregates(source).Distinct();
            if (!rowAggregates.Any())
                return source; // no need for populating the new scope

            foreach (var aggregate in rowAggregates)
            {
                if (rowNumbers.ContainsKey(aggregate))
                    continue; // skip already processed expressions. The same expression can be found preloaded and in fields
                var pos = TablixExtensions2.IndexOfField(source.DataContent, aggregate);
                // The stored value is converted and incremented, e.g. a stored 3 becomes 4 in the
                // copied values.
                int rowNumber = Convert.ToInt32(scope.Values[pos], CultureInfo.InvariantCulture) + 1;
                dst[pos] = rowNumber;
                rowNumbers.Add(aggregate, rowNumber);
            }

            // add values for expressions that are not present in preloaded fields (some expressions can be calculated during loading)
            for (var i = 0; i < source.DataContent.Fields.Length; i++)
            {
                var expression = source.DataContent.Fields[i];
                // Fields that are themselves row aggregates were updated in the loop above; only
                // fields that merely contain RowNumber are recomputed here.
                if (!rowNumbers.ContainsKey(expression) && expression.ContainsRowNumber())
                {
                    // For example, a field RowNumber() * 10 becomes the constant 4 times 10 when
                    // the new row number is 4, so evaluating it yields 40.
                    var evaluableExpression = AdjustRowNumbers(expression, rowNumbers);
                    dst[i] = source.Evaluate(evaluableExpression);
                }
            }
            // The new scope keeps the aggregate list as its preloaded aggregates.
            return new DataScope2(source, source.DataContent, new DataTree<object>.Scope(dst, scope.Id), rowAggregates);
        }

        /// <summary>
        /// Replaces RowNumber calls with constant values
        /// </summary>
        private static ExpressionInfo AdjustRowNumbers(ExpressionInfo expression, Dictionary<ExpressionInfo, int> rowNumbers)
        {
            ExpressionInfo AdjustSubexpression(ExpressionInfo e) => AdjustRowNumbers(e, rowNumbers);

            if (expression is FunctionExpressionInfo fe)
            {
                // Only an unqualified call named RowNumber, in any letter case, is replaced.
                if (fe.Qualifier == null && String.Equals(fe.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
                {
                    // If the call is not in the dictionary, TryGetValue leaves value at 0, so the
                    // constant becomes 0.
                    rowNumbers.TryGetValue(fe, out var value);
                    return new ConstantExpressionInfo(String.Empty, value);
                }
                // A null qualifier comes back as null, because null matches none of the type
                // patterns and falls through to the final return.
                var qualifier = AdjustSubexpression(fe.Qualifier);
                var arguments = fe.Arguments.Select(AdjustSubexpression);
                return new FunctionExpressionInfo(String.Empty, expression.ResultType, qualifier, fe.MethodName, arguments.ToArray());
            }
            

            if (expression is CompoundExpressionInfo ce)
            {
                var left = AdjustSubexpression(ce.InfoLeft);
                var right = AdjustSubexpression(ce.InfoRight);
                return new CompoundExpressionInfo(String.Empty, expression.ResultType, left, right, ce.OperatorType);
            }

            if (expression is IntrinsicCastExpressionInfo iec)
            {
                var value = AdjustSubexpression(iec.Value);
                return new IntrinsicCastExpressionInfo(String.Empty, value, expression.ResultType, iec.IntrinsicType);
            }

            // Constants, field references and any other expression kinds are returned unchanged.
            return expression;
        }

        /// <summary>
        /// Yields every row aggregate found in each field, then the preloaded aggregates;
        /// duplicates are not removed here.
        /// </summary>
        private static IEnumerable<ExpressionInfo> GetRowAggregates(IDataScopeInternal scope)
        {
            foreach (var ei in scope.DataContent.Fields)
            {
                foreach (var rowAggregate in ExpressionBuilder.GetAllRowAggregates(ei))
                    yield return rowAggregate;
            }
            if ((scope as DataScope2)?.preloadedAggregates != null)
            {
                foreach (var rowAggregate in ((DataScope2)scope).preloadedAggregates)
                    yield return rowAggregate;
            }
        }

        /// <summary>
        /// Builds a root scope with no preloaded aggregates.
        /// </summary>
        internal DataScope2(string name, IDataScope[] parents, IEvaluationContext evaluationContext, Content content, DataTree<object>.Scope scope)
        {
            Name = name;
            Parents = parents;
            EvaluationContext = evaluationContext;
            DataContent = content;
            Scope = scope;
        }

        /// <summary>
        /// Copies identity and context from the source scope and replaces only the content, values
        /// and aggregate list.
        /// </summary>
        private DataScope2(IDataScopeInternal src, Content content, DataTree<object>.Scope scope, IEnumerable<ExpressionInfo> aggregates)
        {
            Name = src.Name;
            Parents = src.Parents;
            EvaluationContext = src.EvaluationContext;
            DataContent = content;
            Scope = scope;
            preloadedAggregates = aggregates;
        }

        /// <inheritdoc />
        public string Name {get; private set;}

        /// <inheritdoc />
        public IDataScope[] Parents {get; private set;}
        
        /// <inheritdoc />
        public int Id => Scope.Id;

        /// <inheritdoc />
        public DataTree<object>.Scope Scope {get; private set;}

        /// <inheritdoc />
        public Content DataContent {get; private set;}

        /// <inheritdoc />
        public IEvaluationContext EvaluationContext {get; private set;}
        
        /// <inheritdoc />
        public object Evaluate(ExpressionInfo expression)
        {
            if (expression == null)
                return null;

            // Constant expressions skip the field lookup and are evaluated directly.
            if (!expression.IsConstant)
            {
                int i = TablixExtensions2.IndexOfField(DataContent, expression);
                if (i >= 0)
                {
                    return Scope.Values[i];
                }
            }

            // Reached for constants and for expressions that are not among the content's fields.
            return expression.Evaluate(EvaluationContext);
        }

        /// <inheritdoc />
        public bool IsValid(ExpressionInfo expression) => expression.IsValid();

        /// <inheritdoc />
        public object GetFieldValue(int index) => Scope.Values[index];

        /// <summary>
        /// Always returns null; this scope has no named regions to look up.
        /// </summary>
        public IDataScopeInternal GetRegion(string name) => null;
    }
}
