/*
 * Binding list of DesignParameterValue rows for editing a parameter's values in a grid. It is
 * filled either from a default value's expressions, each with an empty label, or from an existing
 * value collection. GetParameterValues turns the rows back into ParameterValue objects, and rows
 * added through the grid start with empty label and value expressions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignParameterValues : BindingList<DesignParameterValue>
	{
		public DesignParameterValues()
		{
			// Lets a bound grid add, edit and remove rows.
			AllowEdit = AllowRemove = AllowNew = true;
		}

		public DesignParameterValues(DefaultValue defaultValue)
			: this()
		{
			// Each default expression becomes one row whose label is an empty expression.
			foreach (var expressionInfo in defaultValue.Values)
			{
				var parameterValue = new ParameterValue();
				parameterValue.Value = expressionInfo;
				parameterValue.Label = ExpressionInfo.FromString(string.Empty);
				Add(new DesignParameterValue(parameterValue));
			}
		}

		public DesignParameterValues(ParameterValueCollection valueCollection)
			: this()
		{
			foreach (var parameterValue in valueCollection)
			{
				Add(new DesignParameterValue(parameterValue));
			}
		}

		/// <summary>
		/// Keeps row order and converts each row through the explicit cast.
		/// </summary>
		public List<ParameterValue> GetParameterValues()
		{
			var parameterValues = new List<ParameterValue>();
			foreach (var designParameterValue in this)
			{
				parameterValues.Add((ParameterValue)designParameterValue);
			}

			return parameterValues;
		}

		/// <summary>
		/// Called by BindingList.AddNew; builds the row with empty expressions instead of the nulls
		/// the parameterless constructor would leave, adds it, and returns it for editing.
		/// </summary>
		protected override object AddNewCore()
		{
			var parameterValue = new ParameterValue
			{
				Label = ExpressionInfo.FromString(string.Empty),
				Value = ExpressionInfo.FromString(string.Empty),
			};
			var designParameterValue = new DesignParameterValue(parameterValue);
			Add(designParameterValue);
			return designParameterValue;
		}
	}
}
