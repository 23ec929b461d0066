/*
 * Controls how a SectionReport is turned into a descriptor for generated code. It overrides the
 * base converter's default-value and visibility hooks, so Name, LayoutAction and blank scripts are
 * left out. Encode then works on the descriptor the base returns: it writes a non-blank Script as
 * one constant and adds MasterReport when it is false. One shared Instance serves all reports.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal class SectionReportCodeDomConverter : CodeDomConverter
    {
        public static readonly SectionReportCodeDomConverter Instance = new SectionReportCodeDomConverter();

        protected override bool GetDefaultValue(PropertyDescriptor propertyDescriptor, out object result)
        {
            string propName = propertyDescriptor.Name;
            // These five properties report null as their default, so a null value on a report
            // counts as default rather than as something to write out.
            if (propName == "DataMember" ||
                propName == "DataSource" ||
                propName == "Name" ||
                propName == "Watermark" ||
                propName == "WatermarkPrintOnPages")
            {
                result = null;
                return true;
            }

            // An empty Script counts as the default, so a report whose Script is "" matches it.
            if (propName == nameof(SectionReport.Script))
            {
                result = string.Empty;
                return true;
            }

            return base.GetDefaultValue(propertyDescriptor, out result);
        }

        public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            // Both casts throw InvalidCastException unless the base returns an ObjectDescriptor
            // and obj is a SectionReport.
            var descriptor = (ObjectDescriptor)base.Encode(ctx, obj);
            var srObj = (SectionReport)obj;
            // A script of only whitespace, such as "  ", is skipped here and is also hidden by
            // GetPropertySerializationVisibility.
            if (!string.IsNullOrWhiteSpace(srObj.Script))
            {
                // Removing any Script entry first leaves the descriptor with exactly one Script
                // property, holding the raw text as a constant.
                if (descriptor.HasProperty(nameof(srObj.Script)))
                {
                    descriptor.RemoveProperty(nameof(srObj.Script));
                }

                descriptor.AddProperty(new Property
                {
                    Name = nameof(srObj.Script),
                    Value = new ConstDescriptor
                    {
                        Value = srObj.Script
                    },
                    Type = PropertyType.Property
                });
            }

            // A false MasterReport is written explicitly as a false constant when the base left it
            // out; a true value is left as the base produced it.
            if (!srObj.MasterReport && !descriptor.HasProperty(nameof(srObj.MasterReport)))
            {
                descriptor.AddProperty(new Property
                {
                    Name = nameof(srObj.MasterReport),
                    Value = new ConstDescriptor
                    {
                        Value = srObj.MasterReport
                    },
                    Type = PropertyType.Property
                });
            }

            return descriptor;
        }

        protected override DesignerSerializationVisibility GetPropertySerializationVisibility(
            object obj,
            PropertyDescriptor property)
        {
            string propName = property.Name;
            if (propName == "LayoutAction" ||
                propName == "Name")
            {
                return DesignerSerializationVisibility.Hidden;
            }

            if (propName == "Script")
            {
                // Reads Script by reflection on the runtime type; a missing property, a non-string
                // value, null or whitespace all make the property hidden.
                if (string.IsNullOrWhiteSpace(obj.GetType().GetProperty(propName)?.GetValue(obj) as string))
                {
                    return DesignerSerializationVisibility.Hidden;
                }

                return DesignerSerializationVisibility.Visible;
            }

            return base.GetPropertySerializationVisibility(obj, property);
        }

        /// <summary>
        /// Returns the same name for every owner.
        /// </summary>
        public override string EncodeComponentName(object owner) => "SectionReport";
    }
}
