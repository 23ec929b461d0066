/*
 * Wraps a chart area model for the export layer. Border, font and interior each come back as a new
 * wrapper over the model's sub-object on every read, while Name and Shadow forward directly.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class ChartArea2
    {
        /// <summary>
        /// The model shared with every wrapper this class returns; it is set only by the
        /// constructor.
        /// </summary>
        private ChartArea _chartArea;

        internal ChartArea2(ChartArea chartArea)
        {
            _chartArea = chartArea;
        }

        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_chartArea.Border);
            }
        }

        public FontFormat Font
        {
            get
            {
                return new FontFormat(_chartArea.Font);
            }
        }

        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_chartArea.Interior);
            }
        }

        public string Name
        {
            get { return _chartArea.Name; }
        }

        public bool Shadow
        {
            get
            {
                return _chartArea.Shadow;
            }
            set
            {
                _chartArea.Shadow = value;
            }
        }
    }
}
