/*
 * Lets an item report the chart definition Plot that it belongs to.
 */
using System.Windows.Forms;

using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal interface IPlotItem
    {
        Plot ParentPlot { get; }
    }
}
