/*
 * Turns a report expression into an EvalFunc<T> that yields a typed value from a data scope,
 * choosing the cheapest form available. Constants are computed once. Expressions matching a
 * precomputed dataset field become an index read. Some dynamic expressions become a rewritten,
 * precompiled delegate. Everything else is evaluated fully by the scope on each call. Each
 * CompileExpression call also updates IsConst, IsStatic, RequiresRenderingServices and
 * HasThemeRefs. These flags accumulate over every expression one instance compiles and are never
 * reset, so they describe a whole set of expressions only after all of them are compiled.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Compiler of dynamic properties
    /// Using given dataScope compiles expression into delegate
    /// </summary>
    internal sealed class ExpressionCompiler
    {
        /// <summary>
        /// compiler settings
        /// </summary>
        private readonly IExpressionEvaluatorService evaluatorService;
        /// <summary>
        /// When true, any theme expression is treated as dynamic.
        /// </summary>
        private readonly bool themeDynamic;
        /// <summary>
        /// Searched by IndexOfField so that an expression matching a dataset field can be read by
        /// index instead of evaluated.
        /// </summary>
        private readonly Definitions.Content dataContent;
        /// <summary>
        /// When true, every non-constant expression goes to CompileDynamicExpression: it forces
        /// isDynamic and turns off both the field lookup and the rewrite path.
        /// </summary>
        private readonly bool forceRunTime;
        /// <summary>
        /// create compiler with dataScop and settings
        /// </summary>
        /// <param name="expressionEvaluator">dataScope object</param>
        /// <param name="isThemeDynamic">optional flag. Sets if theme Properties have expressions</param>
        /// <param name="dataSetContent">optional dataSets content</param>
        /// <param name="forceRunTimeCompile">optional flag. turns off preliminary compile</param>
        public ExpressionCompiler(IExpressionEvaluatorService expressionEvaluator,
            bool isThemeDynamic, Definitions.Content dataSetContent, bool forceRunTimeCompile = false)
        {
            evaluatorService = expressionEvaluator;
            themeDynamic = isThemeDynamic;
            dataContent = dataSetContent;
            forceRunTime = forceRunTimeCompile;
        }
        /// <summary>
        /// Indicates if expression is const
        /// </summary>
        public bool IsConst
        {
            // Starts true and turns false once any non-constant expression is compiled.
            get;
            private set;
        } = true;
        /// <summary>
        /// Indicates if expression requires EvaluationContext
        /// </summary>
        public bool RequiresRenderingServices
        {
            // Or-ed with isDynamic, so it becomes true as soon as one compiled expression is
            // dynamic.
            get;
            private set;
        }
        /// <summary>
        /// Indicates if expression requires runtime evaluation
        /// </summary>
        public bool IsStatic
        {
            // Starts true and is and-ed with each expression's result, so one expression with
            // per-render references makes it false for good.
            get;
            private set;
        } = true;
        /// <summary>
        /// Indicates if expression contains theme usage
        /// </summary>
        public bool HasThemeRefs
        {
            // Set by any compiled expression that is a theme expression, constant or not.
            get;
            private set;
        }
        /// <summary>
        /// returns evaluated expression with dataScope
        /// </summary>
        /// <typeparam name="T">result type</typeparam>
        /// <param name="expr">expression</param>
        /// <param name="defval">default value</param>
        /// <param name="transform">transform evaluated value</param>
        /// <returns>evaluated result</returns>
        public EvalFunc<T> CompileExpression<T>(ExpressionInfo expr, T defval, Func<T, T> transform = null)
        {
            if (expr.IsThemeExpression())
                HasThemeRefs = true;
            if (expr == null)
                return EvalFuncFactory.New(defval);
            if (expr.Expression == "\"\"")
                expr = ExpressionInfo.EmptyString;
            if (expr.IsConstant)
                return CompileConstExpression(evaluatorService, expr, defval, transform);

            // compiled expression is dynamic
            IsConst = false;
            // Holds for HasDataTimeRefs or HasParamsRefs unless run-time compilation is forced. It
            // makes a theme expression dynamic even when themeDynamic is false.
            bool ignoreFieldScope = !forceRunTime && (expr.HasDataTimeRefs() || expr.HasParamsRefs());
            bool isDynamic =
                forceRunTime || (expr.IsThemeExpression() && (themeDynamic || ignoreFieldScope)) ||
                // compiled expressions with Me.* or cumulative functions are dynamic
                expr.IsPageLevelExpression() || expr.HasMeReferences() ||
                expr.HasDocumentMapReferences() || expr.HasCumulativeExpressions() ||
                // calculated user sort expression
                expr.HasIdentifierRefs("PartProperties");
            RequiresRenderingServices |= isDynamic;
            // Uses the isDynamic reference tests without the theme and forced cases, plus
            // HasDataTimeRefs. An expression whose only references are parameters therefore stays
            // static.
            IsStatic = IsStatic && !(
                           expr.HasDataTimeRefs() || expr.IsPageLevelExpression() || expr.HasMeReferences() ||
                           expr.HasDocumentMapReferences() || expr.HasCumulativeExpressions()
                           || expr.HasIdentifierRefs("PartProperties"));

            // Non-dynamic expressions first try the field lookup. Dynamic ones for which
            // ignoreFieldScope holds go to CompileRunTimeExpression. All other cases fall through
            // to CompileDynamicExpression.
            if (!isDynamic)
            {
                // try to find complex Expression in Fields
                var i = dataContent.IndexOfField(expr);
                // An empty scope yields ChangeType applied to null with defval; otherwise field i
                // of the scope is read and converted to the type of defval.
                if (i >= 0)
                    return EvalFuncFactory.New(ds => ds.Scope.IsEmpty ? ValueConverter.ChangeType(null, defval) : ValueConverter.ChangeType(ds.GetFieldValue(i), defval));
            }
            // if expression should be pre-compiled create fast
            else if (ignoreFieldScope)
                return CompileRunTimeExpression(expr, defval);

            // compile complex dynamic expression
            return CompileDynamicExpression(expr, defval);
        }

        private EvalFunc<T> CompileRunTimeExpression<T>(ExpressionInfo expression, T defaultValue)
        {
            // Nodes that are not CumulativeTotal calls and match dataset field i are replaced by a
            // call to the marker function with constant argument i.
            // DataScopeExpressionContext.Invoke turns that call back into a field read during
            // evaluation.
            var expr = expression.Replace(x => GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsFunc(x, "CumulativeTotal")
                ? Tuple.Create(x, false)
                : ((dataContent.IndexOfField(x) is var i && i >= 0)
                    ? Tuple.Create((ExpressionInfo)new FunctionExpressionInfo("", ExpressionResultType.Variant, null, "$hyf3d", new[] { ExpressionInfo.Constant(i) }), false)
                    : Tuple.Create(x, true)));

            // Compiled once; each call of the returned function only wraps the given scope in a
            // context and converts the result to the type of defaultValue.
            var fn = Eval.Compile(expr, null);
            return EvalFuncFactory.New(ds =>
            {
                var ctx = Eval.CreateContext(new DataScopeExpressionContext(ds));
                return ValueConverter.ChangeType(fn(ctx).ToObject(), defaultValue);
            });
        }

        /// <summary>
        /// Adapts a data scope to the evaluator's context. Names and calls are passed to the
        /// scope's EvaluationContext, except the marker function from CompileRunTimeExpression,
        /// whose integer argument is a field index.
        /// </summary>
        private class DataScopeExpressionContext : IExpressionContext, IDynamicObject
        {
            private readonly IDataScopeInternal dataScope;
            public DataScopeExpressionContext(IDataScopeInternal scope)
            {
                dataScope = scope;
            }
            public object GetValue(string name)
            {
                return dataScope.EvaluationContext.GetValue(name);
            }
            public object Invoke(string name, object[] args)
            {
                if (name == "$hyf3d")
                    return dataScope.GetFieldValue((int)args[0]);
                return dataScope.EvaluationContext.Invoke(name, args);
            }
            public System.Globalization.CultureInfo Culture
            {
                get
                {
                    return dataScope.EvaluationContext.Culture;
                }
            }
        }
        private static EvalFunc<T0> CompileDynamicExpression<T0>(ExpressionInfo expression, T0 defaultValue)
        {
            // Evaluates the whole expression against the scope on every call.
            return EvalFuncFactory.New(data => ValueConverter.ChangeType(data.Evaluate(expression), defaultValue));
        }
        private static EvalFunc<T0> CompileConstExpression<T0>(IExpressionEvaluatorService evaluator, ExpressionInfo expression, T0 defaultValue, Func<T0, T0> transform = null)
        {
            // Evaluated once with the compiler's evaluator service. The transform is applied once
            // to the converted value, and only on this constant path, so every scope receives that
            // same value.
            var val = ValueConverter.ChangeType(evaluator.Evaluate(expression), defaultValue);
            return EvalFuncFactory.New(transform != null ? transform(val) : val);
        }
    }
}
