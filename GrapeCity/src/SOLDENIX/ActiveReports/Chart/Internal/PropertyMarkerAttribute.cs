/*
 * Defines an empty attribute, allowed only on properties, that carries no data and only marks
 * them.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property)]
    internal sealed class PropertyMarkerAttribute : global::System.Attribute
    {
        public PropertyMarkerAttribute()
        {
        }
    }
}
