/*
 * Exposes a standard EventHandler event whose arguments describe a property modification.
 */
using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IPropertyNotifier
    {
        event EventHandler<PropertyModifiedEventArgs> PropertyModified;
    }
}
