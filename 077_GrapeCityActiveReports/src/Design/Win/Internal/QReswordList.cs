/*
 * Declares an int-returning delegate, a resword event delegate, and a list of IReswordSet entries
 * with factories for new sets and an int-returning FindResword.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal delegate int ReswordIndexHandler();
    internal delegate void ReswordEventHandler(object sender, ReswordEventArgs e);

    /// <summary>
    /// Collection of the available reswems.
    /// </summary>
    internal interface IReswordSetList : IList<IReswordSet>
    {
        IReswordSet AddLexReswordSet();

        IReswordSet InsertLexReswordSet(int index);

        int FindResword(string resword);
    }
}
