/*
 * Wraps an up-down bars model, handing back its border and interior as new wrappers on each read
 * and its name as read-only; Chart2 uses it for DownBars.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class UpDownBars
    {
        private UpDownBarsModel _downBars;

        internal UpDownBars(UpDownBarsModel downBars)
        {
            _downBars = downBars;
        }

        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_downBars.Border);
            }
        }
              
        
        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_downBars.Interior);
            }
        }

        public string Name
        {
            get
            {
                return _downBars.Name;
            }
        }
    }
}
