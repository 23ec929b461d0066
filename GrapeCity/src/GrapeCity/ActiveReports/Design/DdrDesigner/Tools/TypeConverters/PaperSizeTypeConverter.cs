/*
 * Lets a property grid pick a paper size by name from a fixed catalog, or edit its width and
 * height as sub-properties. A name converts to a catalog entry by exact match. A size converts to
 * text by its own name or, failing that, by a catalog lookup in either orientation. CreateInstance
 * rebuilds a size from edited dimensions, and FindPaperSize is the matcher that both the text and
 * rebuild paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal sealed class PaperSizeTypeConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Built once, when the type is first used, from the catalog entries with each name, width
        /// and height kept. Every lookup below searches this list in order and returns the first
        /// match.
        /// </summary>
        private static readonly List<PaperSize> PaperSizes = PaperSizeCatalog.PaperSizes.Select(a => new PaperSize(a.Name, a.Width, a.Height)).ToList();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(PaperSizes);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A string maps to the first entry whose name is equal under case-sensitive ordinal
            // comparison; text that matches no name yields null.
            if (value is string strValue)
                return PaperSizes.FirstOrDefault(a => a.Name.Equals(strValue));
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            if (sourceType == typeof(DesignPaperSize))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            if (destinationType == typeof(DesignPaperSize))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            if (value is string)
                return value;

            // At this point any value that is not a string must be a PaperSize, since it is cast
            // directly.
            var paperSize = (PaperSize)value;

            if (!string.IsNullOrEmpty(paperSize.Name))
                return paperSize.Name;

            // An unnamed size is first looked up as given and then with width and height swapped,
            // so a landscape size still finds its portrait entry. If neither orientation yields a
            // name, the custom-size text is shown.
            var checkResult = FindPaperSize(paperSize.Width, paperSize.Height);
            paperSize = string.IsNullOrEmpty(checkResult.Name) ? FindPaperSize(paperSize.Height, paperSize.Width) : checkResult;

            if (string.IsNullOrEmpty(paperSize.Name))
                return CommonResources.CustomPageSize;

            return paperSize.Name;
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Puts the expandable sub-properties in the order Width then Height instead of
            // alphabetical order.
            return base.GetProperties(context, value, attributes).Sort(new[] { "Width", "Height" });
        }

        /// <summary>
        /// Rebuilding from edited width and height matches only the given orientation and keeps the
        /// entered dimensions as an unnamed size when nothing matches.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            var width = (Length)propertyValues["Width"];
            var height = (Length)propertyValues["Height"];
            var paperSize = FindPaperSize(width, height);
            return string.IsNullOrEmpty(paperSize.Name) ? new PaperSize(string.Empty, width, height) : paperSize;
        }

        /// <summary>
        /// Returns the first catalog entry that the comparer judges to match the given width and
        /// height. For the comparison, each entry is wrapped as a custom-kind designer paper size
        /// and an empty name is passed. When nothing matches, it returns the default value.
        /// </summary>
        private static PaperSize FindPaperSize(Length width, Length height)
        {
            return PaperSizes.FirstOrDefault(a => PaperSizeComparer.CompareSizes(string.Empty, new DesignPaperSize(a.Name, a.Width, a.Height, GrapeCity.ActiveReports.Printing.PaperKind.Custom),
                                                                                 width,
                                                                                 height));
        }
    }
}
