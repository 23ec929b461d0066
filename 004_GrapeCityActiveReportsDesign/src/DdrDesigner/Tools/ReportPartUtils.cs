/*
 * Builds a ReportPart descriptor from a report item. ConvertReportItemToReportPart checks both
 * arguments and copies the item's name into ReportItemName and DisplayName. GetSizeMode picks a
 * size mode from the item's concrete type, and CreateReportPartName derives a part name that is
 * unique within the existing collection. The name is the item name plus "_ReportItem", with a
 * numeric suffix when that name is taken, and every name comparison ignores case under the
 * invariant culture. An item type with no size mapping raises ArgumentException, so no part is
 * built for it.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal static class ReportPartUtils
    {
        /// <summary>
        /// Joined to the item name with an underscore to form the base part name, so item "Chart1"
        /// yields "Chart1_ReportItem".
        /// </summary>
        internal const string ReportItemPrefix = "ReportItem";

        /// <summary>
        /// The name is computed against existingReportParts, but the new part is not added to it,
        /// so two calls made before either part is added can return the same name.
        /// </summary>
        internal static ReportPart ConvertReportItemToReportPart(ReportItem item,
            ReportPartsCollection existingReportParts)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (existingReportParts == null)
            {
                throw new ArgumentNullException(nameof(existingReportParts));
            }

            return new ReportPart
                   {
                       SizeMode = GetSizeMode(item),
                       ReportItemName = item.Name,
                       DisplayName = item.Name,
                       Name = CreateReportPartName(item, existingReportParts)
                   };
        }

        /// <summary>
        /// Data regions, containers, lines and subreports map to UserDefined, and simple items and
        /// charts map to Fixed. A CustomReportItem is mapped by its type name, and any other type
        /// throws.
        /// </summary>
        private static ReportPartSizeMode GetSizeMode(ReportItem item)
        {
            if (item is Table ||
                item is Tablix ||
                item is List ||
                item is TableOfContents ||
                item is Matrix ||
                item is Line ||
                item is BandedList ||
                item is Container ||
                item is Subreport)
            {
                return ReportPartSizeMode.UserDefined;
            }

            if (item is TextBox ||
                item is CheckBox ||
                item is Shape ||
                item is Image ||
                item is Chart ||
                item is Core.ReportItems.Chart.Definition.Chart ||
                item is Map)
            {
                return ReportPartSizeMode.Fixed;
            }

            // Custom items share one class, so the choice rests on the case-sensitive string from
            // GetReportItemTypeName: "Sparkline" gives Fixed, "BandedList" gives UserDefined, and
            // an unknown name throws with that name in the message.
            if (item is CustomReportItem customReportItem)
            {
                var itemTypeName = customReportItem.GetReportItemTypeName();
                // This switch has to be revised on each change that alters the items supported by Code Parts.
                switch (itemTypeName)
                {
                    case "Barcode":
                    case "Bullet":
                    case "Calendar":
                    case "FormattedText":
                    case "InputField":
                    case "Sparkline":
                        return ReportPartSizeMode.Fixed;
                    case "BandedList":
                        return ReportPartSizeMode.UserDefined;
                    default:
                        throw new ArgumentException(
                            $"The SizeMode is not defined for the given item of type {item.GetType()} with name {itemTypeName}",
                            nameof(item));
                }
            }

            throw new ArgumentException($"The SizeMode is not defined for the given item of type {item.GetType()}", nameof(item));
        }

        internal static string CreateReportPartName(ReportItem item, ReportPartsCollection collection)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            string reportPartName = item.Name + '_' + ReportItemPrefix;
            // Counts parts whose name equals the base name ignoring case; that count seeds the
            // first suffix tried.
            short count = 0;
            foreach (ReportPart reportPart in collection)
            {
                if (string.Compare(reportPart.Name, reportPartName, true, CultureInfo.InvariantCulture) == 0)
                {
                    count++;
                }
            }

            // When one part already has the base name, the result is "Chart1_ReportItem_1".
            // A suffix already in use is skipped by raising the number until the name is free.
            if (count != 0)
            {
                string candidate = reportPartName + $"_{count}";
                // Trace: with "chart1_reportitem" and "Chart1_ReportItem_1" present, count is 1,
                // "_1" is taken, so count becomes 2 and "Chart1_ReportItem_2" is returned.
                while (NameExists(collection, candidate))
                {
                    count++;
                    candidate = reportPartName + $"_{count}";
                }

                return candidate;
            }

            // Reached only when no part has the exact base name, which is then returned even if
            // suffixed names exist.
            return reportPartName;
        }

        /// <summary>
        /// Linear scan using the same case-insensitive invariant comparison as
        /// CreateReportPartName, so names differing only in case count as taken.
        /// </summary>
        private static bool NameExists(ReportPartsCollection collection, string name)
        {
            foreach (ReportPart reportPart in collection)
            {
                if (string.Compare(reportPart.Name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
