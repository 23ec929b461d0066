/*
 * Translates between the summary-position enums and the two boolean switches of a
 * SheetLayoutOptions object, and forwards AutomaticStyles unchanged. Each property reads from and
 * writes to the shared options object at once, so nothing is held here.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class OutlineSettings
    {
        private readonly SheetLayoutOptions _outline;

        internal OutlineSettings(SheetLayoutOptions outline)
        {
            _outline = outline;
        }

        public SummaryColumn SummaryColumn
        {
            get
            {
                if (_outline.ColSummaryRight == true)
                {
                    return SummaryColumn.OnRight;
                }
                else
                {
                    return SummaryColumn.OnLeft;
                }
            }
            set
            {
                // Only OnRight stores true; every other SummaryColumn value stores false, which
                // reads back as OnLeft.
                if (value == SummaryColumn.OnRight)
                {
                    _outline.ColSummaryRight = true;
                }
                else
                {
                    _outline.ColSummaryRight = false;
                }
            }
        }

        public SummaryRow SummaryRow
        {
            get
            {
                if (_outline.RowSummaryBelow == true)
                {
                    return SummaryRow.Below;
                }
                else
                {
                    return SummaryRow.Above;
                }
            }
            set
            {
                // Only Below stores true; every other SummaryRow value stores false, which reads
                // back as Above.
                if (value == SummaryRow.Below)
                {
                    _outline.RowSummaryBelow = true;
                }
                else
                {
                    _outline.RowSummaryBelow = false;
                }
            }
        }

        public bool AutomaticStyles
        {
            get
            {
                return _outline.ApplyAutoStyles;
            }
            set
            {
                _outline.ApplyAutoStyles = value;
            }
        }
    }
}
