/*
 * Declares a node that exposes a read-write integer Level.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ILevelNode
    {
        Int32 Level { get; set; }
    }
}
