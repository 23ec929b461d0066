/*
 * Holds one integer constant, Undefined, in a class that cannot be instantiated because its only
 * constructor is private.
 */
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class NoneConstant 
    {
        public const int Undefined = -4142;

        private NoneConstant()
        {
        }
    }
}
