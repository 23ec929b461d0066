/*
 * Designer action list base that reads and writes a component's Color property as a report
 * expression string. Both color commands pass through DoSetColor. Called with no input, it returns
 * the current evaluated color as output. Called with one string, it stores that string as the new
 * expression. The dialog command first turns a picked color into such a string. Property access
 * goes through TypeDescriptor, so only components that expose a Color property change, and
 * GenericStatusCheck builds its state from the same property check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

using _drawing = System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ColorActionList : DesignerActionList
	{
		protected ColorActionList(IComponent component) : base(component)
		{
		}

		[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 69, "GenericStatusCheck")]
		protected virtual CommandStatus OnColor(ICollection inParams, out ICollection outParams)
		{
			return DoSetColor(inParams, out outParams, false);
		}

		[UICommand("A51EA1B2-0EC5-4D5C-ABEE-4934F4A1BFDA", 1809, "GenericStatusCheck")]
		protected virtual CommandStatus OnColorDlg(ICollection inParams, out ICollection outParams)
		{
			// The dialog path is chosen when no arguments arrive or every argument is null; e.g. a
			// single null entry selects it, while { "Red" } is applied directly.
			return DoSetColor(inParams, out outParams, inParams == null || inParams.Cast<object>().All(c => c == null));
		}

        CommandStatus DoSetColor(ICollection inParams, out ICollection outParams, bool showDialog)
        {
            // Echoing the input back is the result for every early return below.
            outParams = inParams;
            if (!ContainsProperty("Color"))
                return CommandStatus.NoError;

            // A picked color is converted to report color text and substituted as the input, so
            // the else branch below stores it just like a typed value; an empty color leaves the
            // property untouched.
            if (showDialog)
            {
                _drawing.Color result = GetColorWithDialog("Color");
                if (result.IsEmpty)
                    return CommandStatus.NoError;

                string res = DesignerHelpers.ToDdrColor(result);
                inParams = new[] { res };
                outParams = ReportCommandHandler.StringToOutputParams(res);
            }
            // No input means a query: the current expression is evaluated and returned as output
            // without changing anything.
            if (inParams == null)
            {
                string result = Evaluator.EvaluateAsString(GetComponentProperty("Color")
                    as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo);
                outParams = ReportCommandHandler.StringToOutputParams(result);
            }
            else
            {
                // Anything other than exactly one string argument is ignored and still reports
                // NoError.
                if (inParams.Count != 1)
                    return CommandStatus.NoError;

                object param = inParams.Cast<object>().First();
                if (param is string == false)
                    return CommandStatus.NoError;

                SetComponentProperty("Color", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(param as string));
            }

            return CommandStatus.NoError;
        }

		/// <summary>
		/// Builds a ColorChooser for the component's site, sets its color from the name given by
		/// the property's current evaluated text, and returns the chooser's Color.
		/// </summary>
		protected _drawing.Color GetColorWithDialog(string propertyName)
		{
			ColorChooser colorChooser = new ColorChooser(Component.Site);

			string tmpCurrentColorText = Evaluator.EvaluateAsString(GetComponentProperty(propertyName)
				as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo);
			colorChooser.Color = _drawing.Color.FromName(tmpCurrentColorText);

			return colorChooser.Color;
		}

		protected virtual CommandState GenericStatusCheck(int commandId)
		{
			string propertyName = null;
			// Only ids 69 and 1809 map to Color; any other id leaves the name null, which
			// ContainsProperty treats as absent.
			if (commandId == 69 || commandId == 1809)
				propertyName = "Color";

			if (!ContainsProperty(propertyName))
			{
				return new CommandState(true, false, false);
			}

			return new CommandState(false);
		}

		protected virtual object GetComponentProperty(string propertyName)
		{
			PropertyDescriptor propDesc = TypeDescriptor.GetProperties(Component)[propertyName];
			if (propDesc == null)
				throw new ArgumentException(propertyName);
			return propDesc.GetComputedValue(Component);
		}

		protected virtual void SetComponentProperty(string propertyName, object val)
		{
			PropertyDescriptor propDesc = TypeDescriptor.GetProperties(Component)[propertyName];
			if (propDesc == null)
				throw new ArgumentException(propertyName);
			propDesc.SetValue(Component, val);
		}

		protected virtual bool ContainsProperty(string propertyName)
		{
			return !string.IsNullOrEmpty(propertyName) && TypeDescriptor.GetProperties(Component)[propertyName] != null;
		}

		protected ExpressionEvaluator2 Evaluator
		{
			get
			{
				return expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluator2(Component));
			}
		}
		private ExpressionEvaluator2 expressionEvaluator;
	}
}
