/*
 * Builds the design-time property set for a report table. The constructor takes the table's site,
 * creates an initially empty cell collection bound to that site, and registers a hidden Cells
 * descriptor. Outside dashboard reports it also registers MaxDetailsPerPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    internal sealed class TableInternalDesigner : ItemDesignerBase, IItemDesigner<GrapeCity.ActiveReports.PageReportModel.Table>
    {
        /// <summary>
        /// Descriptor for Cells, marked non-browsable so the property grid hides it.
        /// </summary>
        public PropertyDescriptor CellsProperty;

        public TableInternalDesigner(GrapeCity.ActiveReports.PageReportModel.Table table)
        {
            // A null table throws here, before any site or property is set up.
            Component = table ?? throw new ArgumentNullException(nameof(table));
            Site = table.Site;

            // The lambda reads this designer's Site each time it runs, so the collection follows
            // later changes to Site rather than keeping today's value.
            Cells = new TableCellDesignCollection(new List<TableCell>(), new ItemSite(
                () => Site, table, "Cells"));

            CellsProperty = AddProperty(
                this,
                x => x.Cells,
                new Attribute[] { BrowsableAttribute.No }
            );

            // In dashboard reports MaxDetailsPerPage is never registered, so it cannot be edited
            // there.
            if (!DesignerUtilities.IsDashboardReport(Component))
            {
                AddProperty<GrapeCity.ActiveReports.PageReportModel.Table>(
                    table,
                    x => x.MaxDetailsPerPage,
                    new Attribute[]
                    {
                        Categories.Layout,
                        new TypeConverterAttribute(typeof(PositiveIntegerExpressionTypeConverter))
                    }
                );
            }
        }

        /// <summary>
        /// Hides the base Component with a Table-typed property, set once in the constructor.
        /// </summary>
        public new GrapeCity.ActiveReports.PageReportModel.Table Component { get; private set; }
        public TableCellDesignCollection Cells { get; private set; }
    }
}
