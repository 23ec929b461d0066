/*
 * Wraps a chart legend model. Border, font and interior return new wrappers over the model's
 * sub-objects on every read, while position and shadow read and write the model directly, and
 * Clear forwards to the model.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class Legend
    {
        // Fields
        private LegendModel _legend;
        
        // Methods
        internal Legend(LegendModel legend)
        {
            _legend = legend;
        }

        // Properties
        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_legend.Border);
            }
        }
        
        
        public FontFormat Font
        {
            get
            {
                return new FontFormat(_legend.Font);
            }
        }

        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_legend.Interior);
            }
        }

        public string Name
        {
            get { return _legend.Name; }
        }

        public LegendPosition Position
        {
            get { return _legend.Position; }
            set { _legend.Position = value; }
        }

        public bool Shadow
        {
            get
            {
                return _legend.Shadow;
            }
            set
            {
                _legend.Shadow = value;
            }
        }

        
        public void Clear()
        {
            // Acts on the legend model only; the HasLegend switch on Chart2 is not changed here.
            _legend.Clear();
        }
    }
}
