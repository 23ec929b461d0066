/*
 * Lets the property grid edit a page break only through its expandable sub-properties. No text
 * conversion is offered, and the value displays as empty text. CreateInstance builds a new
 * PageBreak from the BreakLocation, Disabled and ResetPageNumber sub-values, which GetProperties
 * lists in that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <exclude/>
    internal sealed class PageBreakRootConverter : BaseExpandableConverter
    {
        /// <exclude/>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Returning false here and in CanConvertTo keeps the row itself from being edited as
            // text.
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
            return GetProperties(context, value, attributes, new[] { "BreakLocation", "Disabled", "ResetPageNumber" });
        }

        /// <exclude/>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary valuesDictionary)
        {
            // Both expression entries are cast directly, so each must hold an ExpressionInfo or
            // null.
            var disabled = (ExpressionInfo)valuesDictionary["Disabled"];
            var reset = (ExpressionInfo)valuesDictionary["ResetPageNumber"];
            // The grid value is turned into text and parsed as a BreakLocation name or number, and
            // Enum.Parse throws if it is neither.
            var location = (BreakLocation)Enum.Parse(typeof(BreakLocation), valuesDictionary["BreakLocation"].ToString());
            return new PageBreak
            {
                Disabled = disabled,
                BreakLocation = location,
                ResetPageNumber = reset
            };
        }
    }
}
