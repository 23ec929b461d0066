/*
 * Declares an internal, sealed attribute that carries no data and takes no arguments.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class EmptyMarkerAttribute : Attribute
    {
        public EmptyMarkerAttribute()
        {
        }
    }
}
