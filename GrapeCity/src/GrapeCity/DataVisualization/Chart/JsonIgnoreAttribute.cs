/*
 * Marker attribute for properties only, usable once per property and not inherited.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class JsonIgnoreAttribute : Attribute
    {
        public JsonIgnoreAttribute()
        {
        }
    }
}
