/*
 * Stores document-map settings: where entries come from, a numbering style, and a list of
 * per-level settings. IsDefault compares these against the constants in Defaults.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class DocumentMap
    {
        public DocumentMap()
        {
            // Sets the same values that Defaults holds, so a new map reports IsDefault as true.
            Levels = new List<DocumentMapLevel>();
            Source = DocumentMapSource.All;
            NumberingStyle = NumberingStyle.None;
        }

        [System.ComponentModel.DefaultValue(DocumentMapSource.All)]
        public DocumentMapSource Source { get; set; }

        public List<DocumentMapLevel> Levels { get; private set; }

        [System.ComponentModel.DefaultValue(NumberingStyle.None)]
        public NumberingStyle NumberingStyle { get; set; }

        /// <summary>
        /// True only when there are no levels and both settings equal Defaults. For example, adding
        /// one level, or setting Source to anything other than All, makes it false.
        /// </summary>
        public bool IsDefault()
        {
            return Levels.Count == 0 &&
                   Source == Defaults.Source &&
                   NumberingStyle == Defaults.NumberingStyle;
        }

        public static class Defaults
        {
            public const DocumentMapSource Source = DocumentMapSource.All;
            public const NumberingStyle NumberingStyle = PageReportModel.NumberingStyle.None;
            public const NumberingStyle LabelsNumberingStyle = PageReportModel.NumberingStyle.None;
        }
    }

    public sealed class DocumentMapLevel
    {
        /// <summary>
        /// A level defaults to Decimal numbering, unlike the map itself, which defaults to None.
        /// </summary>
        public DocumentMapLevel()
        {
            NumberingStyle = NumberingStyle.Decimal;
        }

        [System.ComponentModel.DefaultValue(NumberingStyle.Decimal)]
        public NumberingStyle NumberingStyle { get; set; }
    }
}
