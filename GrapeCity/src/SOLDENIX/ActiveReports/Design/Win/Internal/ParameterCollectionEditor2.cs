using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	/// <summary>
	/// Grid wrapper for a data set Parameter; Context is the report component that
	/// ExpressionActionEditor needs to open the expression dialog.
	/// </summary>
	internal sealed class ParameterItem2
	{
		public readonly Parameter Parameter;
		public readonly IComponent Context;

		public ParameterItem2(Parameter parameter, IComponent context = null)
		{
			Parameter = parameter;
			Context = context;
		}

		[LocalizedDescription("ParameterNameDescription")]
		public string Name
		{
			get { return Parameter.Name; }
			set { Parameter.Name = value; }
		}

		[LocalizedDescription("ParameterValueDescription")]
		[Editor(typeof(ExpressionActionEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		public ExpressionInfo Value
		{
			get { return Parameter.Value; }
			set { Parameter.Value = value; }
		}
	}

	internal sealed class ParameterItemList : List<ParameterItem2>
	{
		public ParameterItemList(IEnumerable<Parameter> parameters, IComponent context)
		{
			var component = context;
			AddRange(parameters.Select(parameter => new ParameterItem2(parameter, component)));
		}
	}

	/// <summary>
	/// A basic collection editor for the parameters.
	/// </summary>
	internal sealed class ParameterCollectionEditor2 : CollectionEditor
	{
		protected override CollectionForm CreateCollectionForm()
		{
			// The help button is hidden, but the grid's help pane is turned on so each item's
			// LocalizedDescription text shows.
			var form = base.CreateCollectionForm();
			form.HelpButton = false;

			// Finds the grid inside the form's first control; if the layout differs nothing is
			// found and the help pane stays as it was.
			var propertyGrid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();

			if (propertyGrid != null)
			{
				// It requires to get help attributes for the items of the collection.
				propertyGrid.HelpVisible = true;
			}
			return form;
		}

		public ParameterCollectionEditor2(Type itemType)
			: base(itemType)
		{
		}

		/// <inheritdoc />
		protected override object CreateInstance(Type itemType)
		{
			// The parameter is added to the data set list immediately with a name not yet used.
			var customData = (CustomReportItem)Context.Instance;
			IList<Parameter> dataSetParameters = customData.CustomData.DataSetParameters;
			var parameter = new Parameter { Name = GetNextParameterName(dataSetParameters) };
			dataSetParameters.Add(parameter);
			var objParameter = new ParameterItem2(parameter, customData);
			return objParameter;
		}

		/// <inheritdoc />
		protected override void DestroyInstance(object instance)
		{
			var item = (ParameterItem2)instance;
			var context = (CustomReportItem)Context.Instance;
			var dataSetParameters = context.CustomData.DataSetParameters;
			dataSetParameters.Remove(item.Parameter);
			base.DestroyInstance(instance);
		}

		/// <summary>
		/// Returns the first free "ParameterN" name, counting from 1 and ignoring case: with
		/// "parameter1" and "Parameter2" present it returns "Parameter3".
		/// </summary>
		private static string GetNextParameterName(IList<Parameter> parameters)
		{
			int nextParameter = 1;
			string name;
			do
			{
				name = "Parameter" + nextParameter++;
			}
			while (parameters.Any(par => string.Equals(name, par.Name, StringComparison.InvariantCultureIgnoreCase)));
			return name;
		}
	}
	#region - ParameterTypeEditor -
	internal class ExpressionActionEditor : ActionDropDownTypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return new SimpleTypeEditorAction[]
			{
				new SimpleTypeEditorAction(Resources.ValueExpression, ShowExpressionForm)
			};
		}

		/// <summary>
		/// Opens the expression dialog; returns the value unchanged if there is no converter, no
		/// owning component, or the user cancels.
		/// </summary>
		object ShowExpressionForm(ITypeDescriptorContext context, IServiceProvider arg2, object value)
		{
			var typeConverter = context.PropertyDescriptor.Converter;
			if (typeConverter == null)
				return value;

			var component = ((ParameterItem2)context.Instance).Context;
			if (component == null)
				return value;

			var form = new ExpressionForm((IDesignerHost)component.Site.Container);
			string stringValue = value == null ? string.Empty : typeConverter.ConvertToString(context, value);

			form.Expression = stringValue;
			if (form.ShowDialog() == DialogResult.Cancel)
				return value;
			// An unchanged default value is returned as is, so it is not replaced by a converted
			// copy.
			if ((form.Expression ?? string.Empty).Equals(stringValue) && IsDefaultValue(value))
				return value;

			return typeConverter.ConvertFromString(context, form.Expression);
		}
	}
	#endregion
}
