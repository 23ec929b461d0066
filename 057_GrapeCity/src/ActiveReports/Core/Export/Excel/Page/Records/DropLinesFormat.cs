/*
 * Wraps a chart's drop-lines model, offering its border as a new CellBorder2 on each read and its
 * name as read-only.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class DropLinesFormat
    {
         private DropLinesModel _dropLines;

         internal DropLinesFormat(DropLinesModel dropLines)
        {
            _dropLines = dropLines;
        }

        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_dropLines.Border);
            }
        }
                
        public string Name
        {
            get 
            {
                return _dropLines.Name;
            }
        }
    }
}
