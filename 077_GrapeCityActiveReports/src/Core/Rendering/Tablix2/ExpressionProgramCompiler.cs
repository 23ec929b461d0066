/*
 * Compiles one report item's expressions into EvalFunc delegates and records flags covering all of
 * them: whether all were constant, whether any needs rendering services, whether all are static,
 * and whether any refers to the theme. CompileExpression picks one path per expression: a fixed
 * value for null or constant input, a direct field read, a replacing compile that rewrites field
 * references into indexed reads, or a general dynamic compile. The flags reflect only the
 * expressions compiled so far, so callers should read them after compiling everything.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal sealed class ExpressionProgramCompiler
	{
		private readonly IExpressionEvaluatorService _constEvaluator;

		private readonly bool _isThemed;

		private readonly GrapeCity.Enterprise.Data.DataEngine.Definitions.Content _dataContent;

		private readonly bool _isRenderTimeItem;

		private bool _requiresRenderingServices;

		private bool _hasThemeRefs;

		/// <summary>
		/// _isConst and _isStatic start true and can only be cleared, while the other two flags can
		/// only be set, so each one accumulates over every CompileExpression call on this instance.
		/// </summary>
		private bool _isConst = true;

		private bool _isStatic = true;

		public ExpressionProgramCompiler(IExpressionEvaluatorService constEvaluator, bool isThemed, GrapeCity.Enterprise.Data.DataEngine.Definitions.Content dataContent, bool isRenderTimeItem = false)
		{
			_constEvaluator = constEvaluator;
			_isThemed = isThemed;
			_dataContent = dataContent;
			_isRenderTimeItem = isRenderTimeItem;
		}

		public bool IsConst
		{
			get
			{
				return _isConst;
			}
			private set
			{
				_isConst = value;
			}
		}

		public bool RequiresRenderingServices
		{
			get
			{
				return _requiresRenderingServices;
			}
			private set
			{
				_requiresRenderingServices = value;
			}
		}

		public bool IsStatic
		{
			get
			{
				return _isStatic;
			}
			private set
			{
				_isStatic = value;
			}
		}

		public bool HasThemeRefs
		{
			get
			{
				return _hasThemeRefs;
			}
			private set
			{
				_hasThemeRefs = value;
			}
		}

		public EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval, Func<T, T> convert = null, string dataSetName = null)
		{
			ExpressionProgramCompiler.ConstantFieldReader<T> fieldReader = new ExpressionProgramCompiler.ConstantFieldReader<T>();
			fieldReader.defval = defval;
			// The theme flag is set before the null and constant checks, so a constant theme
			// expression still sets HasThemeRefs.
			if (expression.IsThemeExpression())
			{
				HasThemeRefs = true;
			}
			if (ReferenceEquals(expression, null))
			{
				return jth.New<T>(fieldReader.defval);
			}
			// An expression whose text is exactly two quote characters is swapped for
			// ExpressionInfo.EmptyString before the constant check.
			if (expression.Expression == "\"\"")
			{
				expression = ExpressionInfo.EmptyString;
			}
			if (expression.IsConstant)
			{
				return CompileConstant<T>(_constEvaluator, expression, fieldReader.defval, convert);
			}
			IsConst = false;
			// Data-time and parameter references call for rewriting only when this compiler is not
			// for a render-time item.
			bool needsReplacing = !_isRenderTimeItem && (expression.HasDataTimeRefs() || expression.HasParamsRefs());
			// Because | binds tighter than &&, this reads as theme && (themed | needsReplacing) ||
			// other references. So needsReplacing by itself, without a theme expression, does not
			// make requiresServices true; page-level, Me, document-map, cumulative and
			// PartProperties references do.
			bool requiresServices = expression.IsThemeExpression() && _isThemed | needsReplacing || (expression.IsPageLevelExpression() || expression.HasMeReferences() || expression.HasDocumentMapReferences() || expression.HasCumulativeExpressions() || expression.HasIdentifierRefs("PartProperties"));
			RequiresRenderingServices |= requiresServices;
			// IsStatic is cleared by data-time, page-level, Me, document-map, cumulative or
			// PartProperties references; parameter references alone leave it set.
			IsStatic = IsStatic & (!expression.HasDataTimeRefs() && !expression.IsPageLevelExpression() && !expression.HasMeReferences() && !expression.HasDocumentMapReferences() && !expression.HasCumulativeExpressions() && !expression.HasIdentifierRefs("PartProperties"));
			// Only expressions that need no services can become a direct field read; when
			// IndexOfField returns a negative index they fall through to the dynamic compile.
			// Expressions that need services but no rewriting also end up there.
			if (!requiresServices)
			{
				fieldReader.i = _dataContent.IndexOfField(expression);
				if (fieldReader.i >= 0)
				{
					return jth.New<T>(new jtg<T>(fieldReader.ReadField));
				}
			}
			else if (needsReplacing)
			{
				return this.CompileReplacing<T>(expression, fieldReader.defval, dataSetName);
			}
			return CompileDynamic<T>(expression, fieldReader.defval);
		}

		/// <summary>
		/// Rewrites the expression once at compile time so that field references become indexed
		/// calls, then compiles the rewritten tree. On each run, a DataScopeExpressionContext
		/// serves those calls and supplies the data set name.
		/// </summary>
		private EvalFunc<T0> CompileReplacing<T0>(ExpressionInfo expression, T0 defval, string dataSetName = null)
		{
			ExpressionProgramCompiler.ReplacingEvaluator<T0> evaluator = new ExpressionProgramCompiler.ReplacingEvaluator<T0>();
			evaluator.owner = this;
			evaluator.dataSetName = dataSetName;
			evaluator.defval = defval;
			ExpressionInfo replaced = expression.Replace(new Func<ExpressionInfo, Tuple<ExpressionInfo, bool>>(evaluator.ReplaceFieldReference));
			evaluator.fn = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.Compile(replaced, null);
			return jth.New<T0>(new jtg<T0>(evaluator.Evaluate));
		}

		private static EvalFunc<T0> CompileDynamic<T0>(ExpressionInfo expression, T0 defval)
		{
			ExpressionProgramCompiler.ExpressionEvaluator2<T0> evaluator = new ExpressionProgramCompiler.ExpressionEvaluator2<T0>();
			evaluator.expression = expression;
			evaluator.defval = defval;
			evaluator.exprFn = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.Compile(evaluator.expression, null);
			return jth.New<T0>(new jtg<T0>(evaluator.Evaluate));
		}

		/// <summary>
		/// Runs the expression once through the given evaluator, converts the result to T0 with
		/// jqn.ChangeType and defval, and applies convert once if present. The returned delegate
		/// therefore repeats a fixed value.
		/// </summary>
		private static EvalFunc<T0> CompileConstant<T0>(IExpressionEvaluatorService evaluator, ExpressionInfo expression, T0 defval, Func<T0, T0> convert = null)
		{
			T0 result = jqn.ChangeType<T0>(evaluator.Evaluate(expression), defval);
			if (convert == null)
			{
				return jth.New<T0>(result);
			}
			return jth.New<T0>(convert(result));
		}

		/// <summary>
		/// Adapts an IDataScopeInternal for functions compiled by the replacing path. Values and
		/// culture come from the scope's EvaluationContext, while Invoke handles two cases of its
		/// own.
		/// </summary>
		private class DataScopeExpressionContext : IExpressionContext, IDynamicObject
		{
			private readonly GrapeCity.ActiveReports.Rendering.IDataScopeInternal _original;

			private readonly string _dataSetName;

			public DataScopeExpressionContext(GrapeCity.ActiveReports.Rendering.IDataScopeInternal original, string dataSetName)
			{
				_original = original;
				_dataSetName = dataSetName;
			}

			public object GetValue(string name)
			{
				return _original.EvaluationContext.GetValue(name);
			}

			public object Invoke(string name, object[] args)
			{
				// This is the function name that ReplaceFieldReference writes in place of field
				// references; args[0] is the field index constant it carries.
				if (name == "$hyf3d")
				{
					return _original.GetFieldValue((int)args[0]);
				}
				// CumulativeTotal, matched regardless of case, gets the data set name appended as
				// an extra argument; this is why ReplaceFieldReference leaves these calls
				// untouched.
				if (string.Equals(name, "CumulativeTotal", StringComparison.OrdinalIgnoreCase))
				{
					return _original.EvaluationContext.Invoke(name, args.AddItem(_dataSetName));
				}
				return _original.EvaluationContext.Invoke(name, args);
			}

			public CultureInfo Culture
			{
				get
				{
					return _original.EvaluationContext.Culture;
				}
			}
		}

		private sealed class ConstantFieldReader<T0>
		{
			public T0 defval;

			public int i;

			internal T0 ReadField(GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
			{
				// For an empty scope no field is read; null is converted with defval instead.
				if (!dataScope.Scope.IsEmpty)
				{
					return jqn.ChangeType<T0>(dataScope.GetFieldValue(i), defval);
				}
				return jqn.ChangeType<T0>(null, defval);
			}
		}

		private sealed class ReplacingEvaluator<T0>
		{
			public ExpressionProgramCompiler owner;

			public string dataSetName;

			public GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.EvalFn fn;

			public T0 defval;

			/// <summary>
			/// Replace calls this for each node. CumulativeTotal calls come back unchanged with
			/// false. A node that IndexOfField matches becomes a call to the indexed-read function
			/// with the index as a constant, also with false. Every other node comes back unchanged
			/// with true.
			/// </summary>
			internal Tuple<ExpressionInfo, bool> ReplaceFieldReference(ExpressionInfo expression)
			{
				if (expression.IsFunc("CumulativeTotal"))
				{
					return new Tuple<ExpressionInfo, bool>(expression, false);
				}
				int fieldIndex = owner._dataContent.IndexOfField(expression);
				if (fieldIndex >= 0)
				{
					return new Tuple<ExpressionInfo, bool>(new FunctionExpressionInfo("", ExpressionResultType.Variant, null, "$hyf3d", ExpressionInfo.Constant(fieldIndex)), false);
				}
				return new Tuple<ExpressionInfo, bool>(expression, true);
			}

			internal T0 Evaluate(GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
			{
				GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.IContext context = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.CreateContext(new ExpressionProgramCompiler.DataScopeExpressionContext(dataScope, dataSetName));
				return jqn.ChangeType<T0>(fn(context).ToObject(), defval);
			}
		}

		private sealed class ExpressionEvaluator2<T0>
		{
			public GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.EvalFn exprFn;

			public ExpressionInfo expression;

			public T0 defval;

			internal T0 Evaluate(GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
			{
				// When the scope itself implements IExpressionContext, the precompiled function
				// runs on it; otherwise the scope evaluates the original expression.
				IExpressionContext expressionContext = dataScope as IExpressionContext;
				return jqn.ChangeType<T0>(expressionContext != null ? exprFn(GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.CreateContext(expressionContext)).ToObject() : dataScope.Evaluate(expression), defval);
			}
		}
	}
}
