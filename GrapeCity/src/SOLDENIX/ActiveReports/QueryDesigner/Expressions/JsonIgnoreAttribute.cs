using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Attribute for member exclusion.
    /// </summary>
    internal class JsonIgnoreAttribute : Attribute
    {
    }
}
