/*
 * Groups four named integer orientation constants in a class with a private constructor, so it is
 * never instantiated.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class TextOrientation 
    {
        public const int Downward = -4170;
       
        public const int Upward = -4171;

        public const int Horizontal = -4128;
       
        public const int Vertical = -4166;

        private TextOrientation()
        {
        }
    }
}
