/*
 * Wraps a chart's high-low lines model, giving its border as a new CellBorder2 on each read and
 * its name as read-only.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class HiLoLinesFormat
    {
       
         /// <summary>
         /// The model read by both members; it is set only by the constructor.
         /// </summary>
         private HiLoLinesModel _HiLoLines;
        
         internal HiLoLinesFormat(HiLoLinesModel HiLoLines)
        {
            _HiLoLines = HiLoLines;
        }
      
        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_HiLoLines.Border);
            }
        }
                
        public string Name
        {
            get 
            {
                return _HiLoLines.Name;
            }
        }
    }
}
