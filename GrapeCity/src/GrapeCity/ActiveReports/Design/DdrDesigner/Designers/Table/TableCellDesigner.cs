/*
 * Wraps a report table cell for the designer and exposes its auto-merge mode as a Layout property;
 * a companion collection wraps a list of such cells under one site. The cell is stored first, then
 * passed to AddProperty to build the descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    internal sealed class TableCellDesigner : ItemDesignerBase, IItemDesigner<PageReportModel.TableCell>
    {
        public TableCellDesigner(PageReportModel.TableCell tableCell)
        {
            if (tableCell == null)
            {
                throw new ArgumentException("tableCell");
            }

            Component = tableCell;
            // The default of Never is what the property grid compares against to decide whether
            // the value counts as changed.
            AutoMergeProperty = AddProperty(Component, x => x.AutoMergeMode, Categories.Layout,
              new DescriptionAttribute(CommonResources.PropertyAutoMergeModeDescription),
              new DisplayNameAttribute(CommonResources.PropertyAutoMergeMode), Attributes.Get<object, DefaultValueAttribute>(PageReportModel.MergePolicy.Never));
        }

        [Browsable(false)]
        public new PageReportModel.TableCell Component { get; private set; }

        public PropertyDescriptor AutoMergeProperty { get; private set; }
    }

    internal sealed class TableCellDesignCollection : DesignCollection<PageReportModel.TableCell, TableCellDesigner>
    {
        public TableCellDesignCollection(IList<PageReportModel.TableCell> members, System.ComponentModel.ISite site)
        {
            if (members == null)
            {
                throw new ArgumentNullException("members");
            }

            // The site is assigned before Initialize processes the members.
            Site = site;
            Initialize(members);
        }
    }
}
