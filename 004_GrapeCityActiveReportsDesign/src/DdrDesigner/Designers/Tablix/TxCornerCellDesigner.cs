/*
 * Provides design-time wrappers for the cells of a tablix corner, plus a collection of them, in
 * the same shape as the body cell designers. Each corner cell designer keeps a
 * CellContentsDesigner, which is rebuilt when the model's contents change through its descriptor.
 * The collection derives the corner's row and column span from those designers.
 */
using System.ComponentModel;
using System;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{

    internal sealed class TxCornerCellDesigner : ItemDesignerBase, IItemDesigner<TablixCornerCell>
    {
        /// <summary>
        /// Descriptor for the model's CellContents. SetCellContents writes through it, so the
        /// value-changed handler attached in the constructor rebuilds CellContents.
        /// </summary>
        public PropertyDescriptor ComponentCellContentsProperty;

        public TxCornerCellDesigner(TablixCornerCell tablixCornerCell)
        {
            if (tablixCornerCell == null)
            {
                throw new ArgumentException(nameof(tablixCornerCell));
            }

            Component = tablixCornerCell;
            // Null when the corner cell has no contents.
            CellContents = tablixCornerCell.CellContents is { } cc ? new CellContentsDesigner(cc) : null;

            AddProperty(this, x => x.CellContents, new Attribute[] { BrowsableAttribute.No });

            ComponentCellContentsProperty = AddProperty(tablixCornerCell, x => x.CellContents,
                new Attribute[] { BrowsableAttribute.No });

            ComponentCellContentsProperty.AddValueChanged(Component, ComponentCellContentsPropertyChanged);
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        public TablixCornerCell? Component { get; private set; }

        public CellContentsDesigner? CellContents { get; private set; }

        public void SetCellContents(CellContents? cellContents)
        {
            ComponentCellContentsProperty.SetValue(Component, cellContents);
        }

        private void ComponentCellContentsPropertyChanged(object? sender, EventArgs e)
        {
            CellContents = (Component!.CellContents is { }
                ? new CellContentsDesigner(Component.CellContents)
                : null)!;
        }
    }

    internal sealed class TxCornerCellCollection : DesignCollection<TablixCornerCell, TxCornerCellDesigner>
    {
        public TxCornerCellCollection(IList<TablixCornerCell> members, ISite site)
        {
            if (members == null)
            {
                throw new ArgumentNullException(nameof(members));
            }

            Site = site;

            Initialize(members);
        }

        public override bool SkipComponentChanged => true;

        /// <summary>
        /// Largest RowSpan among cells that have contents; spans 1 and 2 give 2. DefaultIfEmpty
        /// makes the result 0 when there are no cells or none has contents, where Max would
        /// otherwise throw.
        /// </summary>
        public int RowSpan =>
            this.Select(c => c.CellContents)
                .Where(cc => cc is not null)
                .Select(cc => cc!.RowSpan)
                .DefaultIfEmpty(0).Max();

        /// <summary>
        /// Same rule as RowSpan, applied to ColSpan.
        /// </summary>
        public int ColSpan =>
            this.Select(c => c.CellContents)
                .Where(cc => cc is not null)
                .Select(cc => cc!.ColSpan)
                .DefaultIfEmpty(0).Max();
    }
}
