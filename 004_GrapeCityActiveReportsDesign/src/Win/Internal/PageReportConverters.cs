/*
 * Provides collection and drop-down editors for the property grid. New expression items start as
 * an empty expression. The parameter editor keeps the custom report item's DataSetParameters list
 * in step with the dialog, adding or removing the underlying Parameter as items are created or
 * destroyed. The expression action opens an expression dialog and converts the edited text back
 * through the property's converter.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	#region PageReportConverters 



	internal sealed class ExpressionCollectionEditor : CollectionEditor
	{
		public ExpressionCollectionEditor(Type type) : base(type) { }
		protected override object CreateInstance(Type itemType)
		{
			// Every item added in the dialog starts as an empty-string expression, whatever item
			// type is requested.
			return ExpressionInfo.EmptyString;
		}
	}


	internal sealed class ParameterCollectionEditor : CollectionEditor
	{
		protected override CollectionForm CreateCollectionForm()
		{
			var form = base.CreateCollectionForm();
			form.HelpButton = false;
			// The property grid is looked for only among the children of the form's first control;
			// if none is found, the form is returned unchanged.
			var pgrid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();
			if (pgrid != null)
				pgrid.HelpVisible = true;
			return form;
		}

		public ParameterCollectionEditor(Type type) : base(type) { }

		protected override object CreateInstance(Type itemType)
		{
			// The parameter is added to the report's list as soon as the dialog creates the item,
			// and the returned wrapper points at that same Parameter.
			var report = (CustomReportItem)this.Context.Instance;
			var parameters = report.CustomData.DataSetParameters;
			var parameter = new Parameter
			{
				Name = GetNextParameterName(parameters)
			};
			parameters.Add(parameter);
			return new ParameterItem2(parameter, report);
		}

		protected override void DestroyInstance(object instance)
		{
			var value = (ParameterItem2)instance;
			var container = (CustomReportItem)this.Context.Instance;
			container.CustomData.DataSetParameters.Remove(value.Parameter);
			base.DestroyInstance(instance);
		}

		/// <summary>
		/// Tries Parameter1, Parameter2 and so on, ignoring case. With an empty list it returns
		/// Parameter1; with "parameter1" and "Parameter2" present it returns Parameter3.
		/// </summary>
		private static string GetNextParameterName(IList<Parameter> parameters)
		{
			const string defaultName = "Parameter";
			string name;
			int prefixDigit = 1;
			do
			{
				name = string.Concat(defaultName, prefixDigit++);
			} while (parameters.Any(p => string.Equals(name, p.Name, StringComparison.InvariantCultureIgnoreCase)));
			return name;
		}
	}

	internal class ExpressionActionTypeEditor : ActionDropDownTypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			yield return new SimpleTypeEditorAction(Resources.ValueExpression, ShowExpressionForm);
		}

		private object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider serviceProvider, object value)
		{
			var converter = context.PropertyDescriptor.Converter;
			if (converter == null)
				return value;

			var component = ((ParameterItem2)context.Instance).Context;
			if (component == null)
				return value;

			var form = new ExpressionForm((IDesignerHost)component.Site.Container);
			var rawValue = value == null ? string.Empty : converter.ConvertToString(context, value);
			form.Expression = rawValue;
			if (form.ShowDialog() == DialogResult.Cancel)
				return value;
			var newValueString = form.Expression ?? string.Empty;
			// When the text is unchanged and the old value counts as default, the original object
			// is kept instead of being converted back.
			return newValueString.Equals(rawValue) && IsDefaultValue(value) ?
				value : converter.ConvertFromString(context, form.Expression);
		}
	}

	#endregion
}
