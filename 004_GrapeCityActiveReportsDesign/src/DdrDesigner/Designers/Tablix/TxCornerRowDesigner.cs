/*
 * Wraps one corner row of a tablix, and the list of such rows, in the same pattern as the body
 * designers. Each row designer holds a TxCornerCellCollection over the model's corner cells, sited
 * under CornerCells with this row as owner. The row collection rejects a null list, assigns its
 * site, and then wraps its members.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxCornerRowDesigner : ItemDesignerBase, IItemDesigner<TablixCornerRow>
    {
        public TxCornerRowDesigner(TablixCornerRow tablixCornerRow)
        {
            if (tablixCornerRow == null)
            {
                throw new ArgumentException(nameof(tablixCornerRow));
            }

            Component = tablixCornerRow;

            CornerCells = new TxCornerCellCollection(tablixCornerRow.TablixCornerCell, 
                new ItemSite(() => Site, tablixCornerRow, "CornerCells"));

            // The cell collection is exposed as a designer property hidden from the property grid.
            AddProperty(this, x => x.CornerCells, new Attribute[]{BrowsableAttribute.No});
        }

        public override bool SkipComponentChanged => true;

        [  Browsable(false)]
        public TablixCornerRow? Component { get; private set; }

        public TxCornerCellCollection CornerCells { get; private set; }
    }

    internal sealed class TxCornerRowCollection : DesignCollection<TablixCornerRow, TxCornerRowDesigner>
    {
        public TxCornerRowCollection(IList<TablixCornerRow> members, ISite site)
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
