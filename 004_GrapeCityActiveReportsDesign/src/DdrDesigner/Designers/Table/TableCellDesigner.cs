/*
 * Designer for a single table cell. It keeps the cell as Component and exposes the cell's
 * AutoMergeMode as a property descriptor with a localized name and description, the Layout
 * category and a default of MergePolicy.Never. Construction rejects a null cell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [SuppressMessage("カスタム", "GCMD01:クラスの名前は Designer で終わらないといけません。", Justification = "<保留中>")]
    internal sealed class TableCellDesigner : ItemDesignerBase, IItemDesigner<TableCell>
    {
        public TableCellDesigner(TableCell tableCell)
          : base()
        {
            if (tableCell == null)
            {
                throw new ArgumentException("tableCell");
            }
            // Component must be set first, because the AddProperty call below reads it as the
            // target of the descriptor.
            this.Component = tableCell;
            // With a DefaultValue of MergePolicy.Never, property grids treat any other merge mode
            // as a changed value.
            this.AutoMergeProperty = AddProperty<TableCell>(Component, x => x.AutoMergeMode, Categories.Layout,
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAutoMergeModeDescription),
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAutoMergeMode),
                ItemDesignerBase.Attributes.Get<object, DefaultValueAttribute>(GrapeCity.ActiveReports.PageReportModel.MergePolicy.Never));

        }

        [Browsable(false)]
        public TableCell Component { get; private set; }

        public PropertyDescriptor AutoMergeProperty { get; private set; }
    }
}
