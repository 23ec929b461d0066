/*
 * Narrows the expression editor: its inherited actions appear only when the property has no
 * ExpressionEditorAttribute or that attribute's ShowEditorValue is true. Otherwise the action list
 * is empty. A value counts as default when it is an inherited ExpressionInfo, and any other value
 * reaches that check as null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ExpressionInfoTypeEditor : ExpressionInfoUITypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			if (NeedExpressionForm(context))
			{
				return base.GetActions(context, provider);
			}

			return new TypeEditorAction[0];
		}

		protected override bool IsDefaultValue(object value)
		{
			return (value as ExpressionInfo).IsInheritedValue();
		}

		private static bool NeedExpressionForm(ITypeDescriptorContext context)
		{
			var expressionAttribute = context.PropertyDescriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
			return expressionAttribute == null || expressionAttribute.ShowEditorValue;
		}
	}
}
