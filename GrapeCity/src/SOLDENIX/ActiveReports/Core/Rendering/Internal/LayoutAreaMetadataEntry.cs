/*
 * Metadata entry bound to a layout area; it gives the base a null visual shape, so its visual
 * rectangle is always empty.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LayoutAreaMetadataEntry : MetadataEntry, IMetadataDictionaryEntry
    {
        private ILayoutArea _layoutArea;

        internal LayoutAreaMetadataEntry(string id, string name, ILayoutArea area) : base(id, name, null)
        {
            this._layoutArea = area;
        }

        public override object Contents => null;

        public IReportItem ReportItem
        {
            get
            {
                // A missing layout area yields a null report item instead of throwing.
                if (this._layoutArea == null)
                {
                    return null;
                }

                return this._layoutArea.ReportItem;
            }
        }

        public virtual ILayoutArea LayoutArea
        {
            get
            {
                return this._layoutArea;
            }
            // ReportItem is read through the area on each access, so replacing the area also
            // changes the reported item.
            set
            {
                this._layoutArea = value;
            }
        }
    }
}
