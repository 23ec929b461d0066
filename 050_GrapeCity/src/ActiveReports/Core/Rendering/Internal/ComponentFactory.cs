using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Builds StyleProgram instances and caches them per style and per external style name, so a
	/// style is compiled once for each external sheet it resolves to.
	/// </summary>
	internal class StyleProgramFactory
	{
		private readonly Func<IReport> ownerReport;

		private IReport report
		{
			get
			{
				return ownerReport();
			}
		}

		private readonly object _instanceLock = new object();
		private readonly IProgramServices _services;
		private readonly IDictionary<StyleProgramKey, StyleProgram> _styles = new Dictionary<StyleProgramKey, StyleProgram>();

		/// <summary>
		/// Copies only programs that are not static or are constant; static non-constant programs
		/// are left out so the fork builds its own.
		/// </summary>
		private StyleProgramFactory(StyleProgramFactory o)
		{
			_services = o._services;
			ownerReport = o.ownerReport;
			foreach (var style in o._styles)
			{
				var program = style.Value;
				if (!program.IsStatic || program.IsConst)
					this._styles.Add(style);
			}
		}

		public StyleProgramFactory(IProgramServices services, Func<IReport> report)
		{
			_services = services;
			ownerReport = report;
		}

		public StyleProgramFactory Fork()
		{
			return new StyleProgramFactory(this);
		}

		/// <summary>
		/// When no evaluator is given, the data scope evaluates the dynamic style name itself.
		/// </summary>
		public StyleProgram GetProgram(Style style, IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluator = null)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			if (dataScope == null)
				throw new ArgumentNullException("dataScope");
			if (expressionEvaluator == null)
				expressionEvaluator = dataScope;
			Style styleDef = null;
			Style styleToCache = style;

			// does the style require merging with an external style?
			var styleSheetService = report.GetService<IStyleSheetService>();
			// The external style is resolved before the cache lookup because its name is part of
			// the cache key.
			if (styleSheetService != null && styleSheetService.StyleHasDynamicStyleName(style))
			{
				styleDef = MissingExternalStylesOperator(styleSheetService, ref styleToCache, expressionEvaluator);
			}

			// Styles with no external style share the key with an empty name, so one program
			// serves them.
			StyleProgramKey key = new StyleProgramKey(style, styleDef != null ? styleDef.Name : string.Empty);
			// The first lookup runs without the lock; a miss is checked again under the lock so
			// that two threads never add the same key.
			if (!_styles.TryGetValue(key, out var component))
			{
				lock (_instanceLock)
				{
					if (!_styles.TryGetValue(key, out component))
					{
						// Runs when a style sheet service exists but nothing was resolved before
						// the lock, in which case the external style is looked up again before
						// merging.
						if (styleSheetService != null && styleDef == null)
						{
							styleDef = MissingExternalStylesOperator(styleSheetService, ref styleToCache, expressionEvaluator);
						}

						// The merge uses styleToCache, which the resolver may have replaced
						// through the ref parameter.
						var merged = Style.Merge(styleToCache, styleDef);
						component = new StyleProgram(this._services, merged, dataScope.DataContent);
						_styles.Add(key, component);
					}
				}
			}

			return component;
		}

		/// <summary>
		/// Dynamic style names are evaluated and turned into strings with ToString.
		/// </summary>
		private static Style MissingExternalStylesOperator(IStyleSheetService styleSheetService, ref Style styleRef, IExpressionEvaluatorService expressionEvaluator)
		{
			return styleSheetService.GetExternalStyle(ref styleRef, expression => expressionEvaluator.Evaluate(expression).ToString(), true, false);
		}

		public IStyle CreateStyle(StyleProgram program, IDataScopeInternal dataScope)
		{
			// Themed static programs keep one adapter per theme index, because the same style can
			// resolve differently under each theme.
			if (program.IsStatic && program.HasThemeRefs)
			{
				var tctx = dataScope.EvaluationContext as IThemeIndexed;
				if (tctx != null)
				{
					var themeIndex = tctx.ThemeIndex;
					if (program.StaticInstances.TryGetValue(themeIndex, out var instance))
					{
						return instance;
					}

					instance = new StyleAdapter(program, dataScope);
					// TryAdd keeps whichever adapter got in first; a thread that loses the race
					// still returns its own adapter.
					program.StaticInstances.TryAdd(themeIndex, instance);
					return instance;
				}
			}

			// Static programs without theme references share a single adapter that is built on the
			// first call.
			if (program.IsStatic && !program.HasThemeRefs && program.StaticInstance != null)
				return program.StaticInstance;
			var component = new StyleAdapter(program, dataScope);
			if (program.IsStatic && !program.HasThemeRefs)
			{
#pragma warning disable 420
				lock (_instanceLock)
				{
					program.StaticInstance = component;
				}
#pragma warning restore 420
			}

			return component;
		}

		/// <summary>
		/// Compares the style by Equals, which makes equal style definitions share one cached
		/// program.
		/// </summary>
		private sealed class StyleProgramKey
		{
			private readonly Style style;
			private readonly string externalStyleName;
			public StyleProgramKey(Style style, string externalStyleName)
			{
				this.style = style;
				this.externalStyleName = externalStyleName;
			}

			public override bool Equals(object obj)
			{
				if (obj is StyleProgramKey key)
					return style.Equals(key.style) && externalStyleName.Equals(key.externalStyleName);
				return false;
			}

			public override int GetHashCode()
			{
				return style.GetHashCode() ^ externalStyleName.GetHashCode();
			}
		}
	}

	internal sealed class ExpressionCompiler
	{
		#region data

		private readonly IExpressionEvaluatorService _constEvaluator;
		private readonly bool _isThemed;
		private readonly Content _dataContent;
		private readonly bool _isRenderTimeItem;

		private bool _isConst = true;
		private bool _requiresRenderingServices = false;
		private bool _staticFlag = true;
		private bool _hasThemeRefs = false;

		#endregion

		public ExpressionCompiler(IExpressionEvaluatorService constEvaluator, bool isThemed, Content dataContent, bool isRenderTimeItem = false)
		{
			_constEvaluator = constEvaluator;
			_isThemed = isThemed;
			_dataContent = dataContent;
			_isRenderTimeItem = isRenderTimeItem;
		}

		public bool IsConst { get => _isConst; private set => _isConst = value; }

		public bool RequiresRenderingServices { get => _requiresRenderingServices; private set => _requiresRenderingServices = value; }

		public bool IsStatic { get => _staticFlag; private set => _staticFlag = value; }

		public bool HasThemeRefs { get => _hasThemeRefs; private set => _hasThemeRefs = value; }

		/// <summary>
		/// Uses ValueConverter with defval as the fallback when a value cannot be converted.
		/// </summary>
		public EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval)
		{
			return this.CompileExpression(expression, (object a) => ValueConverter.ChangeType<T>(a, defval), defval);
		}

		public EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, Func<object, T> convert, T defval = default, string dataSetName = null)
		{
			// The theme check runs before the null check, so it is also called when the expression
			// is null.
			if (expression.IsThemeExpression())
				HasThemeRefs = true;

			if (expression == null)
				return ExpressionConverter.New<T>(convert(null));

			// The quoted empty literal is normalized to the shared EmptyString instance before the
			// constant check.
			if (expression.Expression == "\"\"")
				expression = ExpressionInfo.EmptyString;

			// constant expression
			if (expression.IsConstant)
			{
				// constants always produce string
				if (expression.ResultType == ExpressionResultType.String && typeof(T) == typeof(string))
				{
					// Returns defval when the constant value is null.
					var val = (T)(object)((ConstantExpressionInfo) expression).Value;
					return ExpressionConverter.New<T>(val != null ? val : defval);
				}

				// convert type at compile time
				return CompileConstExpression<T>(_constEvaluator, expression, convert);
			}

			// Any expression that is not constant clears IsConst for the whole compiler, and the
			// flag is never set back.
			IsConst = false;
			// Data-time or parameter references let a theme expression be evaluated in the current
			// data scope, but not for render-time items.
			var newIsSameDataScope = !_isRenderTimeItem && (expression.HasDataTimeRefs() || expression.HasParamsRefs());
			var isOtherScope = (expression.IsThemeExpression() && (_isThemed || newIsSameDataScope)) || (expression.IsPageLevelExpression() || expression.HasMeReferences() || expression.HasDocumentMapReferences() || expression.HasCumulativeExpressions()) || expression.HasIdentifierRefs(new[] { "PartProperties" });
			RequiresRenderingServices |= isOtherScope;
			// IsStatic stays true only while no compiled expression depends on data time, page
			// level, Me, document map, cumulative values or PartProperties.
			IsStatic &= !expression.HasDataTimeRefs() && !expression.IsPageLevelExpression() && !expression.HasMeReferences() && !expression.HasDocumentMapReferences() && !expression.HasCumulativeExpressions() && !expression.HasIdentifierRefs(new[] { "PartProperties" });

			if (!isOtherScope)
			{
				// A plain field reference becomes a direct field lookup by index; an empty scope
				// converts null instead of reading a field.
				var index = TablixExtensions2.IndexOfField(_dataContent, expression);
				if (index >= 0)
				{
					return ExpressionConverter.New<T>(new ScopeFunc<T>((scope) => !scope.Scope.IsEmpty ? convert(scope.GetFieldValue(index)) : convert(null)));
				}
			}
			else if (newIsSameDataScope)
			{
				return this.CompileThemeExpression(expression, dataSetName, convert);
			}

			// generic expression
			return CompileGenericExpression<T>(expression, convert);
		}

		private EvalFunc<T> CompileThemeExpression<T>(ExpressionInfo expression, string dataSetName, Func<object, T> convert)
		{
			// Known fields become "$hyf3d" calls with their field index, which
			// DataScopeExpressionContext resolves through GetFieldValue. CumulativeTotal calls are
			// left as they are.
			var replaced = expression.Replace(a =>
			{
				if (a.IsFunc("CumulativeTotal"))
					return Tuple.Create(a, false);
				var index = TablixExtensions2.IndexOfField(_dataContent, a);
				if (index >= 0)
					return Tuple.Create((ExpressionInfo)new FunctionExpressionInfo("", ExpressionResultType.Object, null, "$hyf3d", new ExpressionInfo[] { ExpressionInfo.Constant(index) }), false);
				return Tuple.Create(a, true);
			});

			var fn = Eval.Compile(replaced);
			return ExpressionConverter.New<T>(new ScopeFunc<T>(scope =>
			{
				var context = Eval.CreateContext(new DataScopeExpressionContext(scope, dataSetName));
				var value = fn(context).ToObject();
				return convert(value);
			}));
		}

		private static EvalFunc<T> CompileGenericExpression<T>(ExpressionInfo expression, Func<object, T> convert)
		{
			var exprFn = Eval.Compile(expression);
			return ExpressionConverter.New<T>(new ScopeFunc<T>(scope =>
			{
				object value;
				// Scopes that are expression contexts use the compiled delegate; other scopes fall
				// back to evaluating the expression.
				if (scope is IExpressionContext ctx)
				{
					var result = exprFn(Eval.CreateContext(ctx)).ToObject();
					value = result;
				}
				else
				{
					value = scope.Evaluate(expression);
				}

				return convert(value);
			}));
		}

		private static EvalFunc<T> CompileConstExpression<T>(IExpressionEvaluatorService constEvaluator, ExpressionInfo expression, Func<object, T> convert)
		{
			var value = constEvaluator.Evaluate(expression);
			return ExpressionConverter.New<T>(convert(value));
		}

		private class DataScopeExpressionContext : IExpressionContext, IDynamicObject
		{
			private readonly IDataScopeInternal original;
			private readonly string dataSetName;

			public DataScopeExpressionContext(IDataScopeInternal original, string dataSetName)
			{
				this.original = original;
				this.dataSetName = dataSetName;
			}

			public object GetValue(string name)
			{
				return original.EvaluationContext.GetValue(name);
			}

			public object Invoke(string name, object[] args)
			{
				if (name == "$hyf3d")
					return original.GetFieldValue((int)args[0]);
				// CumulativeTotal gets the data set name appended as an extra argument; the match
				// ignores case.
				return string.Equals(name, "CumulativeTotal", StringComparison.OrdinalIgnoreCase) ? original.EvaluationContext.Invoke(name, args.AddItem(dataSetName)) : original.EvaluationContext.Invoke(name, args);
			}

			public System.Globalization.CultureInfo Culture => original.EvaluationContext.Culture;
		}
	}
}
