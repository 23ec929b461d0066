/*
 * Pairs a style sheet's display name, fixed at construction, with its loaded StyleSheet, which is
 * assigned afterwards.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class StyleSheetDescriptor
    {
        public string Name { get; }

        public StyleSheet StyleSheet { get; set; }

        public StyleSheetDescriptor(string name)
        {
            Name = name;
        }
    }
}
