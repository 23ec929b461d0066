/*
 * Resolves a shape's corner radii, a default plus one per corner, from expressions into Length
 * values. Each property keeps its result on the instance, but an expression that is not constant
 * is evaluated again on every read. EvaluateLength does the work, fetching the expression
 * evaluator lazily from the service provider. It shares the results of constant expressions across
 * all instances through a static cache keyed by expression text.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class RoundingRadiusComponent : IRoundingRadius
	{
		internal RoundingRadiusComponent(RoundingRadius radius, IServiceProvider serviceProvider)
		{
			this.radius = radius;
			this.serviceProvider = serviceProvider;
		}

		private IExpressionEvaluatorService ExpressionEvaluator
		{
			get
			{
				if (expressionEvaluator == null)
				{
					IServiceProvider provider = serviceProvider;
					if (provider != null)
					{
						expressionEvaluator = (IExpressionEvaluatorService)provider.GetService(typeof(IExpressionEvaluatorService));
					}
				}
				return expressionEvaluator;
			}
		}

		/// <summary>
		/// A null expression counts as not dynamic, so its result is stored after the first read.
		/// </summary>
		private static bool IsDynamic(ExpressionInfo expression)
		{
			if (expression == null)
			{
				return false;
			}
			return !expression.IsConstant;
		}

		public Length Default
		{
			get
			{
				if (!defaultLength.HasValue || IsDynamic(radius.Default))
				{
					defaultLength = EvaluateLength(radius.Default);
				}
				return defaultLength.Value;
			}
		}

		public Length TopLeft
		{
			get
			{
				// For example, a constant TopLeft is evaluated on the first read and later reads
				// return the stored field, while a data-dependent expression is evaluated on each
				// read.
				if (!topLeft.HasValue || IsDynamic(radius.TopLeft))
				{
					topLeft = EvaluateLength(radius.TopLeft);
				}
				return topLeft.Value;
			}
		}

		public Length TopRight
		{
			get
			{
				if (!topRight.HasValue || IsDynamic(radius.TopRight))
				{
					topRight = EvaluateLength(radius.TopRight);
				}
				return topRight.Value;
			}
		}

		public Length BottomLeft
		{
			get
			{
				if (!bottomLeft.HasValue || IsDynamic(radius.BottomLeft))
				{
					bottomLeft = EvaluateLength(radius.BottomLeft);
				}
				return bottomLeft.Value;
			}
		}

		public Length BottomRight
		{
			get
			{
				if (!bottomRight.HasValue || IsDynamic(radius.BottomRight))
				{
					bottomRight = EvaluateLength(radius.BottomRight);
				}
				return bottomRight.Value;
			}
		}

		private Length? EvaluateLength(ExpressionInfo expression)
		{
			// A null expression gives a Length built from an empty string, while an empty-string
			// expression gives Length.Empty instead.
			if (expression == null)
			{
				return new Length(string.Empty);
			}
			if (expression.IsEmptyString)
			{
				return Length.Empty;
			}
			Length? length = null;
			lock (SyncRootCache)
			{
				// A non-constant expression leaves length null here, so it always reaches the
				// evaluator and is never stored in the cache.
				if (expression.IsConstant && !LengthCache.TryGetValue(expression.Expression, out length))
				{
					length = null;
				}
				if (!length.HasValue)
				{
					// The evaluated value is turned into text using the current culture and then
					// parsed into a Length.
					length = new Length(Convert.ToString(ExpressionEvaluator.Evaluate(expression), global::System.Globalization.CultureInfo.CurrentCulture));
					if (expression.IsConstant)
					{
						LengthCache[expression.Expression] = length;
					}
				}
			}
			return length;
		}

		private readonly RoundingRadius radius;

		private readonly IServiceProvider serviceProvider;

		private IExpressionEvaluatorService expressionEvaluator;

		private Length? defaultLength;

		private Length? topLeft;

		private Length? topRight;

		private Length? bottomLeft;

		private Length? bottomRight;

		/// <summary>
		/// Shared by every instance, so reads and writes happen only under SyncRootCache.
		/// </summary>
		private static readonly global::System.Collections.Generic.Dictionary<string, Length?> LengthCache = new global::System.Collections.Generic.Dictionary<string, Length?>();

		private static readonly object SyncRootCache = new object();
	}
}
