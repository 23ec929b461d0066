using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// Marks a property that is neither written to JSON nor exposed by RestBuilder. Written from its
    /// callers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class SerializationIgnoreAttribute : Attribute
    {
    }
}
