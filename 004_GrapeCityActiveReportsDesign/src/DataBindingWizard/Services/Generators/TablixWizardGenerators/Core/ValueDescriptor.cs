/*
 * Locates one value cell by its row and column names, parent names and total-parent names, and
 * carries the cell's TablixValue and a total flag. Clone copies every property and clones Value
 * too, with a null Value staying null. TablixValuesMap can therefore overwrite the row fields and
 * the Value of a copy without touching the column descriptor it came from.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixWizardGenerators.Core
{
    internal sealed class ValueDescriptor :ICloneable
    {
        public string ParentColumnName { get; set; }
        public string ParentRowName { get; set; }
        public string ColumnName { get; set; }
        public string RowName { get; set; }
        public TablixValue Value { get; set; }
        public bool IsTotal { get; set; }
        public string TotalParentRowName { get; set; }
        public string TotalParentColumnName { get; set; }

        public object Clone()
        {
            return new ValueDescriptor()
            {
                Value = Value?.Clone() as TablixValue,
                ParentColumnName = ParentColumnName,
                TotalParentColumnName = TotalParentColumnName,
                TotalParentRowName = TotalParentRowName,
                ColumnName = ColumnName,
                ParentRowName = ParentRowName,
                RowName = RowName,
                IsTotal = IsTotal
            };
        }
    }
}
