/*
 * Wraps a table for property editing: it exposes a hidden Cells collection of table cell
 * designers, plus the table's MaxDetailsPerPage under Layout, with a positive-integer expression
 * converter.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using Table = GrapeCity.ActiveReports.PageReportModel.Table;
    internal sealed class TableInternalDesigner : ItemDesignerBase, IItemDesigner<Table>
    {
        public PropertyDescriptor CellsProperty;

        public TableInternalDesigner(Table component)
        {
            // A null table throws ArgumentNullException with the parameter name "table".
            Component = component ?? throw new ArgumentNullException("table");
            // Shouldn't be a problem - since site is set in ReportDesignHelpers.SiteReportComponent
            Site = component.Site;
            // The ItemSite reads Site through a lambda, so it sees whatever site is current at
            // each call.
            Cells = new TableCellDesignCollection(new System.Collections.Generic.List<TableCell>(), new ItemSite(() => Site, component, "Cells"));
            CellsProperty = AddProperty(this, x => x.Cells, BrowsableAttribute.No);
            AddProperty(component, x => x.MaxDetailsPerPage, Categories.Layout, new TypeConverterAttribute(typeof(PositiveIntegerExpressionTypeConverter)));
        }

        public Table Component { get; private set; }

        public TableCellDesignCollection Cells { get; private set; }
    }
}
