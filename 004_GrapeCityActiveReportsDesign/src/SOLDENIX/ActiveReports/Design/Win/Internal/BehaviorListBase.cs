/*
 * Abstract base for lists of GridCell items; it adds no members.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class BehaviorListBase : List<GridCell>
    {

    }
}
