using System;

namespace SOLDENIX.ActiveReports.QueryDesigner.Expressions
{
    internal interface IPropertyNotifier
    {
        /// <summary>
        /// Raised after a property value changes.
        /// </summary>
        event EventHandler<PropertyModifiedEventArgs> PropertyModified;
    }
}
