/*
 * Reports whether any bit of flag is also set in value; for example, flag 6 with value 2 gives
 * true because 6 & 2 = 2.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
    class BitFlagUtil
    {
        public static Boolean IsFlagSet(Int32 flag, Int32 value)
        {
            if ((value & flag) != 0)
                return true;
            return false;
        }

    }
}
