using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    /// <summary>
    /// A model whose property changes can be listened to (see ModelExtensions.Listen). Written from
    /// its callers.
    /// </summary>
    internal interface ModelBase
    {
        event EventHandler<PropertyModifiedEventArgs> PropertyModified;
    }
}
