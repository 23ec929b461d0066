/*
 * Fills the tablix body. The value matrix built from both hierarchy roots and the tablix name is
 * turned into rows by TablixValueRowsBuilder at the given height, and the rows are appended to the
 * body in the order produced.
 */
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal class TablixValuesPopulator
    {
        internal static void SetValues(Tablix tablix,
            TablixGroup rowGroupsHierarchy,
            TablixGroup columnGroupsHierarchy,
            IEnumerable<TablixCellValue> tablixValues,
            Length rowHeight,
            TablixElementsFactory factory)
        {
            TablixValuesMapBuilder valuesMapBuilder = new TablixValuesMapBuilder(tablixValues, ((ReportItem)tablix).Name, rowGroupsHierarchy, columnGroupsHierarchy);
            IEnumerable<TablixRow> tablixRows = ((IBuilder<IEnumerable<TablixRow>>)new TablixValueRowsBuilder(valuesMapBuilder.Build(), rowHeight, factory)).Build();
            // Materialized before the loop so the builder's sequence is enumerated once.
            foreach (TablixRow nTablixRow in tablixRows.ToList())
            {
                tablix.TablixBody.TablixRows.Add(nTablixRow);
            }
        }
    }
}
