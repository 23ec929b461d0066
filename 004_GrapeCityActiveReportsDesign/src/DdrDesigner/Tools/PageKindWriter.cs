using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    // The paper kind key is Win.Internal's ReportDefaults.PaperKindKey.
    using ReportPropertyKeys = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults;
    // Its paper kind lookup is Win.Internal's PaperSizeCatalog.FindPaperKind.
    using PaperKindLookup = GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeCatalog;
    /// <summary>
    /// All three methods find the paper-kind entry by the name ReportPropertyKeys.PaperKindKey, and
    /// the value is kept as text.
    /// </summary>
    internal static class PageKindWriter
    {
        /// <summary>
        /// Add Custom Property to the collection
        /// </summary>
        /// <param name="customProperties">CustomPropertyDefinitionCollection object</param>
        /// <param name="paperKind">PaperKind object</param>
        internal static void AddCustomProperty(CustomPropertyDefinitionCollection customProperties, PaperKind paperKind)
        {
            // A null collection makes this a no-op.
            if (customProperties == null)
                return;

            // Only the first entry with this name is updated or removed; any later entries with
            // the same name are left as they are.
            CustomPropertyDefinition paperKindPropertyDefinition = customProperties.FirstOrDefault(x => x.Name == ReportPropertyKeys.PaperKindKey);

            // Remove property
            if (String.IsNullOrEmpty(paperKind.ToString()))
            {
                if (paperKindPropertyDefinition != null)
                    customProperties.Remove(paperKindPropertyDefinition);
                return;
            }

            // Add new property
            if (paperKindPropertyDefinition == null)
            {
                var propertyDefinition = new CustomPropertyDefinition(ReportPropertyKeys.PaperKindKey, paperKind.ToString());
                customProperties.Add(propertyDefinition);
            }
            else
            {
                // Update property
                paperKindPropertyDefinition.Value = paperKind.ToString();
            }
        }

        /// <summary>
        /// Verify if Custom Property of PaperKind exists in collection
        /// </summary>
        internal static bool IsPaperKindPropertyExists(CustomPropertyDefinitionCollection customProperties)
        {
            // The caller must pass a non-null collection, because FirstOrDefault throws on null.
            return customProperties.FirstOrDefault(x => x.Name == ReportPropertyKeys.PaperKindKey) != null ? true : false;
        }

        /// <summary>
        /// Find and assign the PaperKind value associated with the given paper name to the CustomProperties collection.
        /// </summary>
        /// <param name="paperName">The name of the paper size for which to find the PaperKind value.</param>
        /// <param name="customProperties">The collection of custom properties to update with the PaperKind value.</param>
        /// <param name="currentSourcePapers">An array of DesignPaperSize objects representing the available paper sizes for the current source.</param>
        internal static void SetPaperKindProperty(string paperName, CustomPropertyDefinitionCollection customProperties, DesignPaperSize[] currentSourcePapers)
        {
            if (customProperties == null)
                return;

            // Find PaperKind and store it as a custom property
            PaperKind? paperKind = PaperKindLookup.FindPaperKind(paperName, currentSourcePapers);
            // If no matching kind is found, PaperKind's default value is passed on, so the
            // existing property is handled by that value rather than left untouched.
            AddCustomProperty(customProperties, paperKind ?? default);
        }
    }
}
