/*
 * Wraps a TablixCorner for the designer and exposes its corner rows as a TxCornerRowCollection
 * sited under the name CornerRows. The site's lambda reads this designer's Site at the time of
 * use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.PropertyGrid;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxCornerDesigner : ItemDesignerBase, IItemDesigner<TablixCorner>
    {
        private const string ComponentName = "CornerRows";

        public TxCornerDesigner(TablixCorner corner)
        {
            if (corner == null)
            {
                throw new ArgumentException(nameof(corner));
            }

            Component = corner;

            var rows = Component != null
                ? Component.TablixCornerRows
                : new List<TablixCornerRow>();

            CornerRows = new TxCornerRowCollection(rows, new ItemSite(() => Site, corner, ComponentName));

            // The row collection is a designer property hidden from the property grid.
            AddProperty(this, x => x.CornerRows, new Attribute[] {BrowsableAttribute.No});
        }

        /// <summary>
        /// Rebuilds the row collection from the model's current corner rows, using an empty list
        /// when Component is null.
        /// </summary>
        public void Reset()
        {
            CornerRows.Initialize(Component?.TablixCornerRows ?? new List<TablixCornerRow>());
        }

        public override bool SkipComponentChanged => true;

        [ Browsable(false)]
        public TablixCorner? Component { get; private set; }

        public TxCornerRowCollection CornerRows { get; private set; }
    }
}
