using System;

namespace SOLDENIX.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Attribute for member exclusion.
    /// </summary>
    internal class JsonIgnoreAttribute : Attribute
    {
    }
}
