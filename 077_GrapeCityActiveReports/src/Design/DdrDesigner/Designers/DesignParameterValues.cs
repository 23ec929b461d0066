/*
 * Keeps a bindable, editable list of parameter values for designer grids. The list can be filled
 * from a parameter's default values, which get empty labels, or from an existing value collection.
 * GetParameterValues turns the entries back into model objects in list order. Rows added through
 * the binding UI start with empty label and value expressions instead of nulls.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class DesignParameterValues : BindingList<DesignParameterValue>
    {
        public DesignParameterValues()
        {
            // Lets bound controls add, edit and remove rows.
            AllowNew = AllowEdit = AllowRemove = true;
        }

        public DesignParameterValues(DefaultValue defaultValue)
            : this()
        {
            foreach (var value in defaultValue.Values)
            {
                ParameterValue parameterValue = new ParameterValue();
                parameterValue.Value = value;
                // Default values carry no labels, so each one gets an empty label expression.
                parameterValue.Label = ExpressionInfo.FromString(string.Empty);
                Add(new DesignParameterValue(parameterValue));
            }
        }

        public DesignParameterValues(ParameterValueCollection parameterValues)
            : this()
        {
            foreach (var parameterValue in parameterValues)
            {
                Add(new DesignParameterValue(parameterValue));
            }
        }

        /// <summary>
        /// Returns new ParameterValue objects in list order, made through the explicit conversion.
        /// </summary>
        public List<ParameterValue> GetParameterValues()
        {
            var parameterValues = new List<ParameterValue>();
            foreach (var parameterValue in this)
            {
                parameterValues.Add((ParameterValue)parameterValue);
            }

            return parameterValues;
        }

        /// <summary>
        /// Called when a bound control requests a new row. The entry starts with empty expressions,
        /// so its editors never receive a null value.
        /// </summary>
        protected override object AddNewCore()
        {
            var designParameterValue = new DesignParameterValue(new ParameterValue() { Label = ExpressionInfo.FromString(string.Empty), Value = ExpressionInfo.FromString(string.Empty) });
            Add(designParameterValue);
            return designParameterValue;
        }
    }
}
