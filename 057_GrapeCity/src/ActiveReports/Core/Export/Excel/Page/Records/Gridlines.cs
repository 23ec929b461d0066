/*
 * Wraps one set of axis gridlines together with its axis and a major/minor flag fixed at
 * construction. Delete uses that flag to turn off the matching gridline switch on the axis.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class Gridlines
    {
        private GridlinesModel _gridLines;
        private Axis _axis;
        /// <summary>
        /// True for major gridlines and false for minor; it chooses which axis property Delete
        /// clears.
        /// </summary>
        private bool _major;
        internal Gridlines(GridlinesModel gridLines, Axis axis, bool major)
        {
            _gridLines = gridLines;
            _major = major;
            _axis = axis;
        }

        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(_gridLines.Border);
            }
        }

        public string Name
        {
            get { return _gridLines.Name; }
        }

        public void Delete()
        {
            if (_major)
            {
                _axis.HasMajorGridlines = false;
            }
            else
            {
                _axis.HasMinorGridLines = false;
            }
        }
    }
}
