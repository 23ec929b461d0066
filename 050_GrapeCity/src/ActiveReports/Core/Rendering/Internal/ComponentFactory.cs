/*
 * Caches compiled style programs keyed by a style plus the name of any external style merged into
 * it, and hands out IStyle adapters built from them. GetProgram resolves an external style through
 * the report's IStyleSheetService, merges it into the style and builds a StyleProgram once per key
 * under a lock. CreateStyle wraps a program in a StyleAdapter, reusing one shared adapter for
 * static programs, or one per theme index when a static program has theme references. Fork makes a
 * factory with the same services and report accessor that keeps only cached programs that are not
 * static or are constant.
 */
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
	internal class StyleProgramFactory
	{
		/// <summary>
		/// Each read of the report property calls this delegate, so the factory reads whatever
		/// report the delegate returns at that moment rather than one captured at construction.
		/// </summary>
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
		/// Copy constructor behind Fork: entries whose program is static but not constant are left
		/// out, so the fork builds them again on its next GetProgram call.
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

		public StyleProgram GetProgram(Style style, IDataScopeInternal dataScope, IExpressionEvaluatorService expressionEvaluator = null)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			if (dataScope == null)
				throw new ArgumentNullException("dataScope");
			// With no evaluator given, the data scope itself evaluates the external style name
			// expressions.
			if (expressionEvaluator == null)
				expressionEvaluator = dataScope;
			Style styleDef = null;
			Style styleToCache = style;

			// does the style require merging with an external style?
			var styleSheetService = report.GetService<IStyleSheetService>();
			// Only styles with a dynamic style name resolve their external style before the key is
			// built, so evaluations that yield different names get different cache entries.
			if (styleSheetService != null && styleSheetService.StyleHasDynamicStyleName(style))
			{
				styleDef = MissingExternalStylesOperator(styleSheetService, ref styleToCache, expressionEvaluator);
			}

			// With no external style resolved here, the name part is empty, so the key then
			// matches on the style alone.
			StyleProgramKey key = new StyleProgramKey(style, styleDef != null ? styleDef.Name : string.Empty);
			// The lookup and the add both run under the lock so that two threads never add the
			// same key.
			StyleProgram component;
			{
				lock (_instanceLock)
				{
					if (!_styles.TryGetValue(key, out component))
					{
						// For styles without a dynamic name, the external style is looked up only
						// on a cache miss; the call may also replace styleToCache through its ref
						// parameter before the merge.
						if (styleSheetService != null && styleDef == null)
						{
							styleDef = MissingExternalStylesOperator(styleSheetService, ref styleToCache, expressionEvaluator);
						}

						var merged = Style.Merge(styleToCache, styleDef);
						component = new StyleProgram(this._services, merged, dataScope.DataContent);
						_styles.Add(key, component);
					}
				}
			}

			return component;
		}

		private static Style MissingExternalStylesOperator(IStyleSheetService styleSheetService, ref Style styleRef, IExpressionEvaluatorService expressionEvaluator)
		{
			// The name expression's result is turned into a string, with a null result becoming an
			// empty string.
			return styleSheetService.GetExternalStyle(ref styleRef, expression => expressionEvaluator.Evaluate(expression)?.ToString() ?? string.Empty, true, false);
		}

		public IStyle CreateStyle(StyleProgram program, IDataScopeInternal dataScope)
		{
			// Static programs with theme references get one adapter per theme index, stored in
			// StaticInstances; if TryAdd finds the index already present, the adapter returned by
			// this call is not the stored one.
			if (program.IsStatic && program.HasThemeRefs)
			{
				// When the evaluation context has no theme index, control falls through to the
				// single shared-adapter path below.
				var tctx = dataScope.EvaluationContext as IThemeIndexed;
				if (tctx != null)
				{
					var themeIndex = tctx.ThemeIndex;
					if (program.StaticInstances.TryGetValue(themeIndex, out var instance))
					{
						return instance;
					}

					instance = new StyleAdapter(program, dataScope);
					program.StaticInstances.TryAdd(themeIndex, instance);
					return instance;
				}
			}

			// A static program without theme references reuses the adapter stored by an earlier
			// call; every other program gets a fresh adapter on each call.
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
		/// Equal keys need an equal style and the same external name; the hash XORs both parts'
		/// hashes.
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
}
