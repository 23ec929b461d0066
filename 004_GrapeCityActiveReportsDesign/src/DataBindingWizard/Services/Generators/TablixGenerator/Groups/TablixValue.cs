/*
 * Describes one data cell of the tablix: its expression, aggregate, display type and format. Clone
 * copies all four properties into a new instance, so TablixValuesMap can overwrite ExpressionValue
 * and DisplayType on one cell's copy without altering the value it was copied from.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups
{
    internal class TablixValue:ICloneable
    {
        internal string ExpressionValue { get; set; }
        internal AggregateType AggregateType { get; set; }
        internal DisplayType DisplayType { get; set; }
        internal FormatType FormatType { get; set; }

        public object Clone()
        {
            return new TablixValue()
            {
                ExpressionValue = ExpressionValue,
                AggregateType = AggregateType,
                DisplayType = DisplayType,
                FormatType = FormatType
            };
        }
    }
}
