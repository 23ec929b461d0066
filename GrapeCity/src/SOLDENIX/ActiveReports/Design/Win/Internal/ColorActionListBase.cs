/*
 * Routes two designer color commands to a component's Color property: the plain command sets or
 * reads the value, and the dialog command first obtains a color through ColorChooser when it
 * receives no usable argument. Both go through DoSetColor, which writes via SetComponentProperty
 * and reads by evaluating GetComponentProperty with the cached Evaluator. GenericStatusCheck
 * reports command state from whether the component has a Color property. Derived classes reuse
 * GetColorWithDialog, the property accessors and Evaluator for other properties.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.DdrDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.Enterprise.Data.Expressions;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Linq;

	internal abstract class ColorActionListBase : GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList
	{
		private ExpressionEvaluator expressionEvaluator;

		protected ColorActionListBase(IComponent component) : base(component) { }

		#region Command Handlers

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 69, "GenericStatusCheck")]
		protected virtual CommandStatus OnColor(ICollection param, out ICollection output)
		{
			return this.DoSetColor(param, out output, false);
		}

		[UICommand("056846AA-A0F9-4EAF-81AC-62DF4AA6A965", 1809, "GenericStatusCheck")]
		protected virtual CommandStatus OnColorDlg(ICollection param, out ICollection output)
		{
			// The dialog path is taken when param is null, empty, or holds only nulls; for example
			// { null } opens the chooser, while { "Red" } sets the color directly.
			return this.DoSetColor(param, out output, param == null || param.Cast<object>().All(param1 => param1 == null));
		}

		#endregion

		#region Command Handler Implementations

		private CommandStatus DoSetColor(ICollection param, out ICollection output, bool showDialog)
		{
			// Output echoes the input unless a branch below replaces it, so a call that changes
			// nothing returns its own arguments.
			output = param;

			if (!this.ContainsProperty("Color"))
			{
				return CommandStatus.NoError;
			}

			if (showDialog)
			{
				Color ccColor = this.GetColorWithDialog("Color");
				if (ccColor.IsEmpty)
				{
					return CommandStatus.NoError;
				}

				string colorString = ReportDesignHelpers.ToDdrColor(ccColor);
				// Replacing param with a one-element array lets the Count == 1 branch below store
				// the chosen color, so the dialog and direct paths share one write.
				param = new[] { colorString };
				output = ReportDesignerCommandHandler.StringToOutputParams(colorString);
			}

			// A null param is a query: the current Color expression is evaluated and returned as
			// output without changing the component. This can't follow a chosen dialog color,
			// since that path always sets param.
			if (param == null)
			{
				string colorString = this.Evaluator.EvaluateAsString(this.GetComponentProperty("Color") as ExpressionInfo);
				output = ReportDesignerCommandHandler.StringToOutputParams(colorString);
			}
			else if (param.Count == 1)
			{
				// Only a single string argument is written; collections of any other size, and
				// non-string items, leave the property as it is and still report NoError.
				object item = param.Cast<object>().First();
				if (!(item is string))
				{
					return CommandStatus.NoError;
				}

				this.SetComponentProperty("Color", ExpressionInfo.FromString(item as string));
			}

			return CommandStatus.NoError;
		}

		protected Color GetColorWithDialog(string propertyName)
		{
			ColorChooser colorChooser = new ColorChooser(this.Component.Site);
			// The starting color is the current property value, evaluated to a string and parsed
			// by name with Color.FromName.
			string colorString = this.Evaluator.EvaluateAsString(this.GetComponentProperty(propertyName) as ExpressionInfo);
			colorChooser.Color = Color.FromName(colorString);
			return colorChooser.Color;
		}

		#endregion
		#region Commandstatus

		protected virtual CommandState GenericStatusCheck(int id)
		{
			string propertyName = null;
			// Command ids 69 and 1809 both map to Color; any other id leaves propertyName null,
			// which ContainsProperty treats as absent.
			switch (id)
			{
				case 69:
				case 1809:
					{
						propertyName = "Color";
						break;
					}
			}

			if (this.ContainsProperty(propertyName))
			{
				return new CommandState(false);
			}

			return new CommandState(true, false, false);
		}

		#endregion

		#region Component properties

		protected virtual object GetComponentProperty(string propertyName)
		{
			// Throws ArgumentException naming the property when the component has no such
			// property, so callers that may lack it check ContainsProperty first.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(this.Component)[propertyName];
			if (pd == null)
			{
				throw new ArgumentException(propertyName);
			}

			return pd.GetComputedValue(this.Component);
		}

		protected virtual void SetComponentProperty(string propertyName, object value)
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(this.Component)[propertyName];
			if (pd == null)
			{
				throw new ArgumentException(propertyName);
			}

			pd.SetValue(this.Component, value);
		}

		protected virtual bool ContainsProperty(string propName)
		{
			return !string.IsNullOrEmpty(propName) && TypeDescriptor.GetProperties(this.Component)[propName] != null;
		}
		#endregion
		#region Expression Evaluator

		/// <summary>
		/// Creates one evaluator bound to Component on first access; later reads return that same
		/// instance.
		/// </summary>
		protected ExpressionEvaluator Evaluator => this.expressionEvaluator ?? (this.expressionEvaluator = new ExpressionEvaluator(this.Component));

		#endregion
	}
}
