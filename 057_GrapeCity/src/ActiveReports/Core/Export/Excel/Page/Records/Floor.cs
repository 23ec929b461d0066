/*
 * Wraps a chart floor model. Border and interior are handed back as fresh wrappers over the
 * model's sub-objects, the name is read-only, and ClearFormats passes straight to the model.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class Floor
    {
        private FloorModel _floor;

        internal Floor(FloorModel floor)
        {
            _floor = floor;
        }
       
        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_floor.Border);
            }
        }
        
        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_floor.Interior);
            }
        }
        
        public string Name
        {
            get { return _floor.Name; }
        }
        
        public void ClearFormats()
        {
            _floor.ClearFormats();
        }

    }
}
