using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Utility class for accessing the <see cref="GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService"/> API.
	/// </summary>
	internal sealed class ExpressionEvaluator
	{
		#region --- private fields ---

		readonly IExpressionEvaluatorService evaluator;

		#endregion

		#region --- constructors ---


		/// <summary>
		/// Initializes a new instance of <see cref="ExpressionEvaluator" />.
		/// </summary>
		/// <param name="component">The component.</param>
		public ExpressionEvaluator(IComponent component)
		{
			// Throws when component.Site is null; a missing service only triggers the debug assert
			// and leaves evaluator null.
			this.evaluator = component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			Debug.Assert(evaluator != null, "no ExpressionEvaluatorServicecould be found");
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ExpressionEvaluator" />.
		/// </summary>
		/// <param name="serviceProvider">The component.</param>
		public ExpressionEvaluator(IServiceProvider serviceProvider)
		{
			this.evaluator = serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			Debug.Assert(evaluator != null, "no ExpressionEvaluatorServicecould be found");
		}
		#endregion

		#region --- public properties ---


		/// <summary>
		/// Evaluate the given expression and return the result of the evaluation.
		/// </summary>
		/// <param name="expressionInfo">the expression to evaluat</param>
		/// <returns>the evaluation result</returns>
		public Object Evaluate(ExpressionInfo expressionInfo)
		{
			// Without the service every evaluation yields null instead of throwing.
			if (evaluator is null)
				return null;
			try
			{
				// Any failure during evaluation is caught and returns null, so a bad expression in
				// the designer shows as empty.
				return evaluator.Evaluate(expressionInfo);
			}
			catch
			{
				// ignore exceptions, just return null
				return null;
			}
		}


		/// <summary>
		/// Evaluates the expression info object and return result as a string.
		/// </summary>
		/// <param name="info">the expression to be evaluated</param>
		/// <returns>the evaluation result as a string</returns>
		public string EvaluateAsString(ExpressionInfo info)
		{
			if (info == null)
				return string.Empty;
			try
			{
				// Invariant culture keeps the result text the same across user locales, so 1.5
				// stays "1.5".
				return Convert.ToString(Evaluate(info), CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				// ignore this
			}
			return string.Empty;
		}


		/// <summary>
		/// Evaluates an expression info object and return result as a Length specification.
		/// </summary>
		/// <param name="info">the expression to be evaluated</param>
		/// <returns>the evaluation result.</returns>
		public Length EvaluateAsLength(ExpressionInfo info)
		{
			if (info == null)
				return new Length();
			try
			{
				// An empty or failed evaluation goes to the Length string constructor; only an
				// InvalidCastException from it falls back to a default Length.
				return new Length(EvaluateAsString(info));
			}
			catch (InvalidCastException)
			{
				// ignore this
			}
			return new Length();
		}

		/// <summary>
		/// Checks whether the expressionInfo object is valid.
		/// </summary>
		/// <param name="info">the ExpressionInfo to validate</param>
		/// <returns>true if the expression is valid, false otherwise.</returns>
		public bool IsValid(ExpressionInfo info)
		{
			if (info == null)
				return false;
			if (evaluator is null)
				return false;
			return evaluator.IsValid(info);
		}
		#endregion
	}
}
