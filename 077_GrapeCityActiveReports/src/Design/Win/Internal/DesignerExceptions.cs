/*
 * Holds a single static helper that throws a plain InvalidOperationException whenever it is
 * called.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignerExceptions
	{
        internal static void ThrowInvalidOperationException()
        {
            throw new InvalidOperationException();
        }
	}
}
