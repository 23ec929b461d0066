/*
 * Helpers that turn a designer report item into a ReportPart. ConvertReportItemToReportPart
 * validates its arguments, then takes the size mode from the item's type and a name that is unique
 * among the existing parts. Item types with no size mapping throw ArgumentException, so only the
 * listed kinds can become parts. Name uniqueness is judged case-insensitively with the invariant
 * culture.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal static class ReportPartUtils
    {
        internal const string ReportItemPrefix = "ReportItem";

        /// <summary>
        /// Both arguments are required. A null item or a null collection throws
        /// ArgumentNullException before any part is built. ReportItemName and DisplayName keep the
        /// item's own name, while Name gets the unique suffixed form.
        /// </summary>
        internal static ReportPart ConvertReportItemToReportPart(
            ReportItem item,
            ReportPartsCollection existingReportParts
        )
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            else if (existingReportParts == null)
            {
                throw new ArgumentNullException(nameof(existingReportParts));
            }

            return new ReportPart()
            {
                SizeMode = GetSizeMode(item),
                ReportItemName = item.Name,
                DisplayName = item.Name,
                Name = CreateReportPartName(item, existingReportParts),
            };
        }

        private static ReportPartSizeMode GetSizeMode(GrapeCity.ActiveReports.PageReportModel.ReportItem item)
        {
            // Switch cases are matched in order against the runtime type. Data regions and
            // containers such as Table, Tablix, List and Subreport are Fixed, while single-value
            // and graphic items are Resizable.
            switch (item)
            {
                case Table _:
                case Tablix _:
                case List _:
                case TableOfContents _:
                case Matrix _:
                case Line _:
                case BandedList _:
                case Container _:
                case Subreport _:
                    return ReportPartSizeMode.Fixed;

                case TextBox _:
                case CheckBox _:
                case Shape _:
                case Image _:
                case PageReportModel.Chart _:
                case PageReportModel.DV.Chart _:
                case Map _:
                    return ReportPartSizeMode.Resizable;
                case CustomReportItem customReportItem:
                    // Custom report items are classified by their type name rather than their CLR
                    // type. Any unlisted name, including ContentPlaceHolder, throws an
                    // ArgumentException that includes the name.
                    var name = customReportItem.GetReportItemTypeName();

                    switch (name)
                    {
                        case "BandedList":
                            return ReportPartSizeMode.Fixed;

                        case "Calendar":
                        case "InputField":
                        case "Sparkline":
                        case "Bullet":
                        case "Barcode":
                        case "FormattedText":
                            return ReportPartSizeMode.Resizable;

                        default:
                            throw new ArgumentException(
                                $"The SizeMode is not defined for the given item of type {item.GetType()} with name {name}",
                                nameof(item)
                            );
                    }
                default:
                    throw new ArgumentException(
                        $"The SizeMode is not defined for the given item of type {item.GetType()}",
                        nameof(item)
                    );
            }
        }

        internal static string CreateReportPartName(
            GrapeCity.ActiveReports.PageReportModel.ReportItem item,
            ReportPartsCollection existingReportParts
        )
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            else if (existingReportParts == null)
            {
                throw new ArgumentNullException(nameof(existingReportParts));
            }

            // With an item named "Tb1", the base name is "Tb1_ReportItem".
            var name = item.Name + "_" + ReportPartUtils.ReportItemPrefix;

            // count starts as the number of exact base-name matches and becomes the first suffix
            // tried.
            short count = 0;

            foreach (var part in existingReportParts)
            {
                // Only an exact case-insensitive match on the base name is counted. For example,
                // with "Tb1_ReportItem" already present, the result is "Tb1_ReportItem_1"; a suffix
                // already in use is skipped below.
                if (
                    string.Compare(part.Name, name, true, CultureInfo.InvariantCulture) == 0
                )
                {
                    count++;
                }
            }

            // When the base name is free it is returned as is, even if suffixed names such as
            // "Tb1_ReportItem_1" already exist.
            if (count == 0)
            {
                return name;
            }
            else
            {
                // With "Tb1_ReportItem" and "Tb1_ReportItem_1" present, count starts at 1, "_1" is
                // taken, count becomes 2, and the result is "Tb1_ReportItem_2".
                while (NameExists(existingReportParts, name + string.Format("_{0}", count)))
                {
                    count++;
                }
                return name + string.Format("_{0}", count);
            }
        }

        /// <summary>
        /// Linear scan using the same case-insensitive invariant comparison as the counting loop,
        /// so "TB1_REPORTITEM_1" blocks "Tb1_ReportItem_1".
        /// </summary>
        private static bool NameExists(ReportPartsCollection existingReportParts, string name)
        {
            foreach (var part in existingReportParts)
            {
                if (string.Compare(part.Name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
