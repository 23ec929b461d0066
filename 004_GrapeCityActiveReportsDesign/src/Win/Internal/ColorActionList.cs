/*
 * Gives designer action lists a shared way to read and write a component's Color property through
 * UI commands. Both command handlers pass into DoSetColor. With no input it reports the current
 * color. Otherwise it stores the single string it receives as an expression, and the dialog
 * variant first swaps its input for the color taken from a ColorChooser. GenericStatusCheck
 * enables the commands only when the component exposes a Color property. The property helpers look
 * names up through TypeDescriptor, and subclasses can override how values are read. Evaluator is
 * created on first use and reused afterwards.
 */
using CommandParameterConverter = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommandHandler;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// provides common member functions to handle IDesignerActionList items
	/// </summary>
	internal abstract class ColorActionList : DesignerActionList
	{
		/// <summary>
		/// Cached by the Evaluator property; it stays null until that property is first read.
		/// </summary>
		private ExpressionEvaluatorHelper expressionEvaluator;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="component">component which belongs to this action list</param>
		protected ColorActionList(IComponent component)
			: base(component)
		{ }

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 69, "GenericStatusCheck")]
		protected virtual CommandStatus OnColor(ICollection paramsIn, out ICollection paramsOut)
		{
			return DoSetColor(paramsIn, out paramsOut, false);
		}

		[UICommand("36BA9E89-1B33-4291-8CE3-7932BB660121", 1809, "GenericStatusCheck")]
		protected virtual CommandStatus OnColorDlg(ICollection paramsIn, out ICollection paramsOut)
		{
			// The dialog path runs only when there is no input or every element is null; for
			// example, { null } takes it, while { "Red" } is applied directly, just as OnColor
			// would apply it.
			return DoSetColor(paramsIn, out paramsOut, paramsIn == null || paramsIn.Cast<object>().All(o => o == null));
		}

		private CommandStatus DoSetColor(ICollection paramsIn, out ICollection paramsOut, bool showDlg)
		{
			// Echoing the input by default means every early return below hands back exactly what
			// came in.
			paramsOut = paramsIn;

			// A component without a Color property gets NoError rather than an error, so the
			// command simply does nothing.
			if (!ContainsProperty("Color"))
				return CommandStatus.NoError;
			if (showDlg)
			{
				Color color = GetColorWithDialog("Color");
				// An empty color ends the command and leaves the property unchanged.
				if (color.IsEmpty)
					return CommandStatus.NoError;

				string colorString = DesignerUtilities.ToDdrColor(color);
				// Replacing paramsIn sends the chosen color into the set branch below, so the
				// dialog result is written to the component.
				paramsIn = new string[] { colorString };
				paramsOut = CommandParameterConverter.StringToOutputParams(colorString);
			}
			// Null input is a query: the current expression is evaluated to a string and returned
			// as output, and the component is not changed.
			if (paramsIn == null)
			{
				string result = Evaluator.EvaluateAsString(GetComponentProperty("Color") as ExpressionInfo);
				paramsOut = CommandParameterConverter.StringToOutputParams(result);
			}
			else
			{
				// Only exactly one string argument is applied; two values or a non-string value
				// are ignored but still report NoError.
				if (paramsIn.Count != 1)
					return CommandStatus.NoError;
				object first = paramsIn.Cast<object>().First();
				if (!(first is string))
					return CommandStatus.NoError;

				SetComponentProperty("Color", ExpressionInfo.FromString(first as string));
			}

			return CommandStatus.NoError;
		}

		protected Color GetColorWithDialog(string propertyName)
		{
			// The chooser is seeded with the evaluated current value of the named property, and
			// callers treat an empty returned color as no choice.
			ColorChooser colorChooser = new ColorChooser(Component.Site);
			string value = Evaluator.EvaluateAsString(GetComponentProperty(propertyName) as ExpressionInfo);
			colorChooser.Color = DesignerUtilities.ColorFromString(value);

			return colorChooser.Color;
		}

		protected virtual CommandState GenericStatusCheck(int cookie)
		{
			string propertyName = null;
			// Cookies 69 and 1809 match the ids in the two UICommand attributes above. Any other
			// cookie leaves the name null, which ContainsProperty treats as absent.
			switch (cookie)
			{
				case 69:
				case 1809:
					propertyName = "Color";
					break;
			}

			// The returned state depends only on whether the property exists on the component.
			if (!ContainsProperty(propertyName))
				return new CommandState(true, false, false);

			return new CommandState(false);
		}

		protected virtual object GetComponentProperty(string propertyName)
		{
			var property = TypeDescriptor.GetProperties(Component)[propertyName];

			// An unknown name throws, so callers check ContainsProperty first, as DoSetColor does.
			if (property == null)
				throw new ArgumentException(propertyName);

			// Uses GetComputedValue; StyleActionList overrides this to try GetValue first.
			return property.GetComputedValue(Component);
		}

		protected virtual void SetComponentProperty(string propertyName, object propertyValue)
		{
			var property = TypeDescriptor.GetProperties(Component)[propertyName];

			if (property == null)
				throw new ArgumentException(propertyName);

			property.SetValue(Component, propertyValue);
		}

		protected virtual bool ContainsProperty(string propertyName)
		{
			// Null or empty names count as absent, so an unmatched cookie from GenericStatusCheck
			// can be passed straight in.
			return !string.IsNullOrEmpty(propertyName) && TypeDescriptor.GetProperties(Component)[propertyName] != null;
		}

		protected ExpressionEvaluatorHelper Evaluator
		{
			get { return expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluatorHelper(Component)); }
		}
	}
}
