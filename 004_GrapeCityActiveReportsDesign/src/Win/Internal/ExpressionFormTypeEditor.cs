/*
 * Expression editor that offers the expression form actions only when the property allows them,
 * and that treats an inherited expression as the default value.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Редактор выражений, показывающий действия формы выражения, если атрибут свойства это разрешает.
	/// </summary>
	internal class ExpressionFormTypeEditor : ExpressionInfoUITypeEditor
	{
		/// <inheritdoc />
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			if (NeedExpressionForm(context))
			{
				return base.GetActions(context, provider);
			}

			// An empty array hides every action for this property.
			return new TypeEditorAction[0];
		}

		/// <inheritdoc />
		protected override bool IsDefaultValue(object value)
		{
			return (value as ExpressionInfo).IsInheritedValue();
		}

		private static bool NeedExpressionForm(ITypeDescriptorContext context)
		{
			var attribute = context.PropertyDescriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
			// A property without ExpressionEditorAttribute gets the form; with the attribute,
			// ShowEditorValue decides.
			return attribute == null || attribute.ShowEditorValue;
		}
	}
}
