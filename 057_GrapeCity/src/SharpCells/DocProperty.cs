/*
 * Value types for a document property, numbered 0 to 4.
 */
namespace GrapeCity.SharpCells
{
    using System;

    internal enum DocProperty
    {
        Boolean = 0,
        Date = 1,
        Float = 2,
        Number = 3,
        String = 4
    }
}
