/*
 * Adds a non-negative check on top of DoubleExpressionInfoConverter. The base class parses,
 * validates and evaluates the text; a constant result below zero is then rejected, while zero and
 * non-constant expressions are accepted.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class PositiveDoubleExpressionInfoConverter : DoubleExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			ExpressionInfo info = (ExpressionInfo)base.ConvertFrom(context, culture, value);
			if (context == null)
				return info;

			IExpressionEvaluatorService expressionService = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
			if (expressionService != null && info != null && info.IsConstant
				&& DesignerUtilities.Evaluate<double>(expressionService, info) < 0)
			{
				// When a property descriptor is known, the exception carries the property name and
				// the non-negative message; otherwise it is raised without details.
				if (context.PropertyDescriptor == null)
					throw new ArgumentOutOfRangeException();
				else
					throw new ArgumentOutOfRangeException(context.PropertyDescriptor.Name, CommonResources.RequireNonNegativeValue);
			}
			return info;
		}
	}
}
