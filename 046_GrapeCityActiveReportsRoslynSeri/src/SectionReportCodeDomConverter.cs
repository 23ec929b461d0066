/*
 * Adjusts how the report root is turned into a descriptor tree for code generation: it supplies
 * fixed defaults for a few report properties and hides some properties from the property walk.
 * After the base encoding it patches the result so that a non-blank script and a false
 * MasterReport flag are written explicitly. The serialization manager hands out the shared
 * Instance only for the exact SectionReport type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.RoslynSerializer.Resources;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Implement conversion from the SectionReport control to the CodeDom and vice versa.
    /// </summary>
    internal class SectionReportCodeDomConverter : CodeDomConverter
    {
        public static readonly SectionReportCodeDomConverter Instance = new SectionReportCodeDomConverter();

        /// <summary>
        /// For the watermark, data binding and Name properties the base lookup is skipped and true
        /// is answered with null; Script answers true with an empty string; any other name falls
        /// through to the base lookup.
        /// </summary>
        protected override bool GetDefaultValue(PropertyDescriptor propertyDescriptor, out object? result)
        {
            switch (propertyDescriptor.Name)
            {
                case "WatermarkPrintOnPages":
                case "Watermark":
                case "DataMember":
                case "DataSource":
                case "Name":
                    result = null;
                    return true;
                case "Script":
                    result = string.Empty;
                    return true;
            }

            return base.GetDefaultValue(propertyDescriptor, out result);
        }

        public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            ObjectDescriptor desc = (ObjectDescriptor)base.Encode(ctx, obj);
            SectionReport sr = (SectionReport)obj;

            // Whitespace-only scripts are skipped here; for any other script an existing Script
            // entry is removed first, so the descriptor ends up with exactly one, carrying the raw
            // text as a constant.
            if (!string.IsNullOrWhiteSpace(sr.Script))
            {
                if (desc.HasProperty("Script"))
                    desc.RemoveProperty("Script");

                desc.AddProperty(new Property
                {
                    Name = "Script",
                    Value = new ConstDescriptor() { Value = sr.Script },
                    Type = PropertyType.Property
                });
            }

            // A report whose MasterReport is false gets an explicit false entry, but only when the
            // base encoding did not already add one; a true value is left as the base produced it.
            if (!sr.MasterReport && !desc.HasProperty("MasterReport"))
            {
                desc.AddProperty(new Property
                {
                    Name = "MasterReport",
                    Value = new ConstDescriptor() { Value = sr.MasterReport },
                    Type = PropertyType.Property
                });
            }
            return desc;
        }

        /// <summary>
        /// Provide serialization visibility for properties.
        /// </summary>
        protected override DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor property)
        {
            // LayoutAction and Name are always hidden. Script is read by reflection from the
            // object's public property and shown only when it is a non-blank string; for example "
            // ", or a property that is not found, yields hidden.
            switch (property.Name)
            {
                case "LayoutAction":
                case "Name":
                    return DesignerSerializationVisibility.Hidden;
                case "Script":
                    var propVal = obj.GetType().GetProperty(property.Name)?.GetValue(obj);
                    if (string.IsNullOrWhiteSpace(propVal as string))
                        return DesignerSerializationVisibility.Hidden;

                    return DesignerSerializationVisibility.Visible;
            }

            return base.GetPropertySerializationVisibility(obj, property);
        }

        /// <summary>
        /// Provide name for resources
        /// </summary>
        public override string EncodeComponentName(object owner) => "SectionReport";
    }
}
