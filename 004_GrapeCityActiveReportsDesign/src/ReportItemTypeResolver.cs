using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;namespace GrapeCity.ActiveReports.Design.Win.Internal{
/// <summary>
/// Types are compared exactly, so a subclass of Tablix, Chart or Table is rejected and throws. Each
/// maps to the builder type of its own name.
/// </summary>
internal static class ReportItemTypeResolver{internal static DataRegionBuilderType GetReportItemType(ReportItem
reportItem){if(reportItem==null){throw new ArgumentNullException(nameof(reportItem
));}var itemType=reportItem.GetType();if(itemType==typeof(Tablix)){return DataRegionBuilderType
.Tablix;}if(itemType==typeof(Core.ReportItems.Chart.Definition.Chart)){return DataRegionBuilderType.Chart;}if(itemType==typeof(
Table)){return DataRegionBuilderType.Table;}throw new ArgumentOutOfRangeException(nameof
(reportItem));}}}
