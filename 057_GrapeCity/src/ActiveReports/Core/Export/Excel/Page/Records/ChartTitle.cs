/*
 * Wraps a chart title model and keeps the owning Chart2 so that Delete can switch the chart's
 * HasTitle off. Most members forward to the model or hand back a new wrapper per read. Text is the
 * exception: it can link the title to a worksheet cell through a formula kept in LinkedFormat, and
 * while that link exists every read refreshes the stored text from the cell before returning it.
 */
using GrapeCity.SharpCells;
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class ChartTitle
    {
        private ChartTitleModel _chartTitle;
        /// <summary>
        /// The owning chart; only Delete uses it.
        /// </summary>
        private Chart2 _chart;

        internal ChartTitle(ChartTitleModel chartTitle, Chart2 chart)
        {
            _chartTitle = chartTitle;
            _chart = chart;
        }

        public CellBorder2 Border
        {
            get 
            {
                return new CellBorder2(_chartTitle.Border);
            }
        }

        public string Caption
        {
            get { return _chartTitle.Caption; }
            set { _chartTitle.Caption = value; }
        }

        public FontFormat Font
        {
            get
            {
                return new FontFormat(_chartTitle.Font);
            }
        }

        public HAlign HorizontalAlignment
        {
            get { return _chartTitle.HorizontalAlignment;}
            set { _chartTitle.HorizontalAlignment = value; }
        }

        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_chartTitle.Interior);
            }
        }

        public string Name
        {
            get { return _chartTitle.Name; }
        }



        public int Orientation
        {
            get { return _chartTitle.Orientation; }
            set { _chartTitle.Orientation = value; }
        }

        public bool Shadow
        {
            get
            {
                return _chartTitle.Shadow;
            }
            set
            {
                _chartTitle.Shadow = value;
            }
        }

        
        public object Text
        {
            get
            {
                if (_chartTitle.LinkedFormat != null)
                {
                    // Strips the leading '=' that the setter prepends and resolves the remaining
                    // reference against the workbook. It then takes the top-left cell of the
                    // range, so a multi-cell link shows only its first cell's value.
                    CellRange3 ole = new CellRange3(Range.GetRangeFromFirstSheet(_chartTitle.Workbook, _chartTitle.LinkedFormat.ToString().Substring(1), CellRange4.Cell.TopLeft));
                    // The cell value is written back into the model's Text, so a read also changes
                    // stored state.
                    _chartTitle.Text = ole.Value.ToString();

                }

                return _chartTitle.Text;
            }
            set
            {
                if (value is CellRange3)
                {
                    // Stores the range's current value as the text and records an '=' formula for
                    // the range's A1-style address. The getter later re-reads that formula to keep
                    // the title in step with the cell.
                    CellRange3 v = (CellRange3)value;
                    _chartTitle.Text = v.Value.ToString();

                    _chartTitle.LinkedFormat = Formula2.Parse("=" + v.AddressRelativeTo(true, true, ReferenceStyle.A1, true, v.Worksheet.Range["A1"]), v.Worksheet.wsImpl.Workbook, v.Worksheet.wsImpl, ReferenceStyle.A1, 0, 0);
                }
                else
                {
                    // Any other value is stored as its string form, and the existing LinkedFormat
                    // is left unchanged.
                    _chartTitle.Text = value.ToString();
                }
            }
        }

        public VAlign VerticalAlignment
        {
            get { return _chartTitle.VerticalAlignment; }
            set { _chartTitle.VerticalAlignment = value; }
        }

        public void Delete()
        {
            // Deletes by turning the chart's HasTitle off; the title model itself is not removed
            // here.
            _chart.HasTitle = false;
        }
    }
}
