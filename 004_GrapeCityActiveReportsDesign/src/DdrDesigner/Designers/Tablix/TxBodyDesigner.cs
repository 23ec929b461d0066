/*
 * Wraps the body of a tablix model in a tree of design-time objects. The body designer holds one
 * collection for its columns and one for its rows, each row designer holds a collection of its
 * cells, and each cell designer holds a designer for its contents. Every collection gets an
 * ItemSite whose parent site is read through a lambda, so the child sees the owning designer's
 * Site as it is when asked rather than when built. Column widths and row heights are set through
 * property descriptors rather than by assigning the model. Cell designers rebuild their contents
 * wrapper when the model's contents change through the matching descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.PropertyGrid;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Design-time wrapper for a TablixBody: the model is kept in Component, and its column and row
    /// lists are exposed as designer collections.
    /// </summary>
    internal sealed class TxBodyDesigner : ItemDesignerBase, IItemDesigner<TablixBody>
    {
        /// <summary>
        /// Names given to the sites of the column and row collections.
        /// </summary>
        private const string ColumnsName = "BodyColumns";
        private const string RowsName = "BodyRows";

        public TxBodyDesigner(TablixBody tablixBody)
        {
            // A null body is rejected before any child collection is built, since both collections
            // read its lists.
            if (tablixBody == null)
            {
                throw new ArgumentException(nameof(tablixBody));
            }

            Component = tablixBody;

            // The lambda reads this designer's Site each time it is invoked, not once here, so the
            // child site follows whatever Site the designer has later.
            BodyColumns = new TxBodyColumnCollection(tablixBody.TablixColumns,
                new ItemSite(() => Site, tablixBody, ColumnsName));
            BodyRows = new TxBodyRowCollection(tablixBody.TablixRows,
                new ItemSite(() => Site, tablixBody, RowsName));

            // Both collections are registered as properties of the designer but hidden from the
            // property grid through BrowsableAttribute.No.
            AddProperty(this, x => x.BodyColumns, new Attribute[] { BrowsableAttribute.No });
            AddProperty(this, x => x.BodyRows, new Attribute[] { BrowsableAttribute.No });
        }

        /// <summary>
        /// Rebuilds both collections from the model's current lists; a null Component yields empty
        /// collections instead of passing null to Initialize.
        /// </summary>
        public void Reset()
        {
            BodyColumns.Initialize(Component?.TablixColumns ?? new List<TablixColumn>());
            BodyRows.Initialize(Component?.TablixRows ?? new List<TablixRow>());
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        public TablixBody? Component { get; private set; }

        public TxBodyColumnCollection BodyColumns { get; private set; }

        public TxBodyRowCollection BodyRows { get; private set; }
    }

    internal sealed class TxBodyColumnDesigner : ItemDesignerBase, IItemDesigner<TablixColumn>
    {
        public TxBodyColumnDesigner(TablixColumn tablixBodyColumn)
        {
            if (tablixBodyColumn == null)
            {
                throw new ArgumentException(nameof(tablixBodyColumn));
            }

            Component = tablixBodyColumn;

            WidthProperty = AddProperty(tablixBodyColumn, x => x.Width, new Attribute[]
            {
                BrowsableAttribute.No
            });
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TablixColumn? Component { get; private set; }

        [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PropertyDescriptor WidthProperty { get; private set; }

        /// <summary>
        /// The width goes through the descriptor returned by AddProperty instead of a direct
        /// assignment to the model.
        /// </summary>
        public void SetWidth(Length width)
        {
            WidthProperty.SetValue(Component, width);
        }
    }

    internal sealed class TxBodyColumnCollection: DesignCollection<TablixColumn, TxBodyColumnDesigner>
    {
        /// <summary>
        /// Rejects a null list. The site is assigned before Initialize runs, so any use of Site
        /// while the members are wrapped already sees it.
        /// </summary>
        public TxBodyColumnCollection(IList<TablixColumn> members, ISite site) 
        {
            if (members == null)
            {
                throw new ArgumentNullException(nameof(members));
            }

            Site = site;

            Initialize(members);
        }

        public override bool SkipComponentChanged => true;
    }

    internal sealed class TxBodyRowDesigner : ItemDesignerBase, IItemDesigner<TablixRow>
    {
        public TxBodyRowDesigner(TablixRow tablixBodyRow)
        {
            if (tablixBodyRow == null)
            {
                throw new ArgumentException(nameof(tablixBodyRow));
            }

            Component = tablixBodyRow;

            // Each row owns its own cell collection, sited under the name "Cells" with this row
            // model as the owner.
            Cells = new TxBodyCellCollection(tablixBodyRow.TablixCells, 
                new ItemSite(() => Site, tablixBodyRow, nameof(Cells)));

            HeightProperty = AddProperty(tablixBodyRow, x => x.Height, new Attribute[]
            {
                BrowsableAttribute.No
            });

            AddProperty(this, x => x.Cells, new Attribute[] { BrowsableAttribute.No });
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        public TablixRow? Component { get; private set; }

        public TxBodyCellCollection Cells { get; private set; }

        public PropertyDescriptor HeightProperty { get; private set; }

        /// <summary>
        /// Same pattern as SetWidth: the height is written through the descriptor, not assigned
        /// directly.
        /// </summary>
        public void SetHeight(Length height)
        {
            HeightProperty.SetValue(Component, height);
        }
    }

    internal sealed class TxBodyRowCollection : DesignCollection<TablixRow, TxBodyRowDesigner>
    {
        public TxBodyRowCollection(IList<TablixRow> members, ISite site)
        {
            if (members == null)
            {
                throw new ArgumentNullException(nameof(members));
            }

            Site = site;

            Initialize(members);
        }

        public override bool SkipComponentChanged => true;
    }

    internal sealed class TxBodyCellDesigner : ItemDesignerBase, IItemDesigner<TablixCell>
    {
        public TxBodyCellDesigner(TablixCell tablixBodyCell)
        {
            if (tablixBodyCell == null)
            {
                throw new ArgumentException(nameof(tablixBodyCell));
            }

            Component = tablixBodyCell;
            // The contents designer exists only when the model cell has contents; otherwise
            // CellContents stays null.
            CellContents = tablixBodyCell.CellContents is { } c ? new CellContentsDesigner(c) : null;

            AddProperty(this, x => x.CellContents, new Attribute[] { BrowsableAttribute.No });

            // Unlike the other properties here, AutoMergeMode is left visible in the grid. It
            // appears under the Layout category with a localized name and description and a
            // default value built from false.
            AutoMergeProperty = AddProperty(Component, x => x.AutoMergeMode,
                new Attribute[]
                {
                    Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyAutoMergeModeDescription),
                    new DisplayNameAttribute(CommonResources.PropertyAutoMergeMode),
                    Attributes.Get<object,DefaultValueAttribute>(false)
                });

            ComponentCellContentsProperty = AddProperty(tablixBodyCell, x => x.CellContents,new Attribute[] { BrowsableAttribute.No });

            // Subscribing to value changes on the model's CellContents keeps the CellContents
            // designer in step when the contents are replaced through this descriptor.
            ComponentCellContentsProperty.AddValueChanged(Component, ComponentCellContentsPropertyChanged);
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        public TablixCell? Component { get; private set; }

        public CellContentsDesigner? CellContents { get; private set; }

        public PropertyDescriptor ComponentCellContentsProperty { get; private set; }

        public PropertyDescriptor AutoMergeProperty { get; private set; }

        /// <summary>
        /// Rebuilds the contents designer from the model's current contents, or sets it to null
        /// when the contents were removed; the previous designer is dropped.
        /// </summary>
        private void ComponentCellContentsPropertyChanged(object? sender, EventArgs e)
        {
            CellContents = (Component!.CellContents is { } ? new CellContentsDesigner(Component.CellContents) : null)!;
        }
    }

    internal sealed class TxBodyCellCollection : DesignCollection<TablixCell, TxBodyCellDesigner>
    {
        /// <summary>
        /// Same construction order as the other collections: a null list is rejected, the site is
        /// assigned, and then the members are wrapped.
        /// </summary>
        public TxBodyCellCollection(IList<TablixCell> members, ISite site)
        {
            if (members == null)
            {
                throw new ArgumentNullException(nameof(members));
            }

            Site = site;

            Initialize(members);
        }

        public override bool SkipComponentChanged => true;
    }
}
