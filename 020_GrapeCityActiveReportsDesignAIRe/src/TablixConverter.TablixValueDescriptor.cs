/*
 * Carries one tablix cell value together with the row and column segment names, parent names,
 * total-parent names and total flag assigned while the value map is flattened. Clone copies every
 * property so one column descriptor can be reused for each row.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class ValueDescriptor : ICloneable
    {
        public TablixCellValue Value { get; set; }

        #region Values naming

        public string ParentColumnName { get; set; }

        public string ParentRowName { get; set; }

        public string ColumnName { get; set; }

        public string RowName { get; set; }

        public bool IsTotal { get; set; }

        public string TotalParentRowName { get; set; }

        public string TotalParentColumnName { get; set; }

        #endregion

        public object Clone()
        {
            // A null Value stays null; otherwise the copy holds whatever the value's own Clone
            // returns.
            return new ValueDescriptor()
            {
                Value = (Value?.Clone()) as TablixCellValue,
                ParentColumnName = ParentColumnName,
                TotalParentColumnName = TotalParentColumnName,
                TotalParentRowName = TotalParentRowName,
                ColumnName = ColumnName,
                ParentRowName = ParentRowName,
                RowName = RowName,
                IsTotal = IsTotal,
            };
        }
    }
}
