/*
 * Exposes a visibility setting to the property grid only as expandable Hidden and ToggleItem
 * sub-properties. It offers no text conversion and displays empty text, and CreateInstance builds
 * a new DesignVisibility from the two sub-values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <exclude/>
    internal sealed class VisibilityRootConverter : BaseExpandableConverter
    {
        /// <exclude/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Both Can methods return false, so the row itself cannot be typed into.
            return false;
        }

        /// <exclude/>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }


        /// <exclude/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return string.Empty;
        }

        /// <exclude/>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return GetProperties(context, value, attributes, new[] { "Hidden", "ToggleItem" });
        }

        /// <exclude/>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary valuesDictionary)
        {
            var hidden = (ExpressionInfo)valuesDictionary["Hidden"];
            // Hidden must hold an ExpressionInfo or null and ToggleItem a string or null, or these
            // casts throw.
            var toggleItem = (string)valuesDictionary["ToggleItem"];
            return new DesignVisibility(hidden, toggleItem);
        }
    }
}
