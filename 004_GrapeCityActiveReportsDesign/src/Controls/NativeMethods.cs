using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal static partial class NativeMethods
    {
        public partial struct TCHITTESTINFO
        {
            public TCHITTESTINFO(Point pt)
            {
                this.pt = pt;
                // The flags start as TCHT_ONITEM for every hit-test made from a point.
                flags = TCHITTESTFLAGS.TCHT_ONITEM;
            }
        }
    }
}
