/*
 * Finds the dataset that governs a report component by walking from the component itself up its
 * Parent chain and returning the first non-empty dataset name found. A data region supplies its
 * DataSetName. A custom report item supplies the name held in its CustomData. The report supplies
 * the name of its first dataset. Any other component contributes nothing, and the walk moves on to
 * the parent.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ActiveReports.NET_Tests.Rendering.Core, PublicKey=00240000048000009400000006020000002400005253413100080000010001003f2d229f1eabce67b9f1e2834130bf7badf6b96b05edc86c3e53366eb46cb1d811dbd9a16e35a7f82bab61c6b74d7bf2168622f6f5b8f7dd9c63b26886a69507505afcf41e272b6a19910aa943b86a7e46861027d9ffb6c0fcd5fab7365b3ff6d04a9e4de599a965e7d93284d265c5cf5324e5bd4ff479df92142fcfa9b5b6")]
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ParentDataSetExtensions
	{
        /// <summary>
        /// The loop body runs once before any null check, so item must not be null. Returns null
        /// when no component up to the root yields a name.
        /// </summary>
        public static string FindParentDataSetName(this GrapeCity.ActiveReports.PageReportModel.IReportComponent item)
        {
            GrapeCity.ActiveReports.PageReportModel.IReportComponent reportComponent = item;
            do
            {
                string datasetName = GetDataSetName(reportComponent);
                // An empty name counts as missing, so the search continues with the parent instead
                // of stopping.
                if (!string.IsNullOrEmpty(datasetName))
                {
                    return datasetName;
                }
                reportComponent = reportComponent.Parent;
            }
            while (reportComponent != null);

            return null;
        }

        private static string GetDataSetName(GrapeCity.ActiveReports.PageReportModel.IReportComponent reportComponent)
        {
            GrapeCity.ActiveReports.PageReportModel.IReportComponent component = reportComponent;
            GrapeCity.ActiveReports.PageReportModel.DataRegion dataRegion = component as GrapeCity.ActiveReports.PageReportModel.DataRegion;
            if (dataRegion != null)
            {
                return dataRegion.DataSetName;
            }

            GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem =
                component as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
            // A custom item without CustomData falls through the remaining checks and yields null.
            if (customReportItem != null && customReportItem.CustomData != null)
            {
                return customReportItem.CustomData.DataSetName;
            }

            GrapeCity.ActiveReports.PageReportModel.Report report = component as GrapeCity.ActiveReports.PageReportModel.Report;
            if (report != null)
            {
                // A report with no datasets yields null here, ending the walk at the root with no
                // result.
                return report.DataSets.FirstOrDefault()?.Name;
            }

            return null;
        }
    }
}
