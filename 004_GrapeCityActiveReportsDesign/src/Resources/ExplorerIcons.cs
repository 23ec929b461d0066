/*
 * Builds a fixed table of named icons, each an Icon object filled by a collection initializer with
 * pairs of a pixel size and a lambda that returns the matching ExplorerResources property. Because
 * each entry is a lambda, no image is read when a field is created; the resource property is read
 * only when some code invokes the delegate stored for a size. Every field registers the same four
 * sizes (16, 24, 32 and 48), and all fields are static readonly, so the type's static
 * initialization builds them once and they cannot be reassigned afterwards. The alias below makes
 * the name Icon mean the Win.Internal type in this file, ahead of any type with the same name in
 * an imported namespace.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design.Resources
{
	/// <summary>
	/// The class holds only static fields, and the collection initializers require Icon to accept
	/// an Add call taking an int size and a delegate. To add an icon, repeat the four-entry pattern
	/// with one ExplorerResources property per size, because each lambda is compiled against that
	/// exact property name. Field names need not match the resource names: CmdEmbeddedImages reads
	/// properties spelled CmdEmbededImages, so renaming either side means editing the lambdas too.
	/// </summary>
	internal class ExplorerIcons
	{
		/// <summary>
		/// Takes no arguments and sets nothing, so an instance carries no data. The icons are
		/// static fields, built by the type's static initialization rather than by this
		/// constructor, and are reached through the class name whether or not an instance exists.
		/// </summary>
		public ExplorerIcons(){}
		/// <summary>
		/// Icon: CmdEmbeddedImages
		/// </summary>
		public static readonly Icon CmdEmbeddedImages = new Icon()
		{
			{ 16, () => ExplorerResources.CmdEmbededImages_16px },
			{ 24, () => ExplorerResources.CmdEmbededImages_24px },
			{ 32, () => ExplorerResources.CmdEmbededImages_32px },
			{ 48, () => ExplorerResources.CmdEmbededImages_48px },
		};
		/// <summary>
		/// Icon: CmdReport
		/// </summary>
		public static readonly Icon CmdReport = new Icon()
		{
			{ 16, () => ExplorerResources.CmdReport_16px },
			{ 24, () => ExplorerResources.CmdReport_24px },
			{ 32, () => ExplorerResources.CmdReport_32px },
			{ 48, () => ExplorerResources.CmdReport_48px },
		};
		/// <summary>
		/// Icon: CoreDataExplorerDataSource
		/// </summary>
		public static readonly Icon CoreDataExplorerDataSource = new Icon()
		{
			{ 16, () => ExplorerResources.CoreDataExplorerDataSource_16px },
			{ 24, () => ExplorerResources.CoreDataExplorerDataSource_24px },
			{ 32, () => ExplorerResources.CoreDataExplorerDataSource_32px },
			{ 48, () => ExplorerResources.CoreDataExplorerDataSource_48px },
		};
		/// <summary>
		/// Icon: dataset
		/// </summary>
		public static readonly Icon dataset = new Icon()
		{
			{ 16, () => ExplorerResources.dataset_16px },
			{ 24, () => ExplorerResources.dataset_24px },
			{ 32, () => ExplorerResources.dataset_32px },
			{ 48, () => ExplorerResources.dataset_48px },
		};
		/// <summary>
		/// Icon: DVChartAxisIcon
		/// </summary>
		public static readonly Icon DVChartAxisIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartAxisIcon_16px },
			{ 24, () => ExplorerResources.DVChartAxisIcon_24px },
			{ 32, () => ExplorerResources.DVChartAxisIcon_32px },
			{ 48, () => ExplorerResources.DVChartAxisIcon_48px },
		};
		/// <summary>
		/// Icon: DVChartFooterIcon
		/// </summary>
		public static readonly Icon DVChartFooterIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartFooterIcon_16px },
			{ 24, () => ExplorerResources.DVChartFooterIcon_24px },
			{ 32, () => ExplorerResources.DVChartFooterIcon_32px },
			{ 48, () => ExplorerResources.DVChartFooterIcon_48px },
		};
		/// <summary>
		/// Icon: DVChartHeaderIcon
		/// </summary>
		public static readonly Icon DVChartHeaderIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartHeaderIcon_16px },
			{ 24, () => ExplorerResources.DVChartHeaderIcon_24px },
			{ 32, () => ExplorerResources.DVChartHeaderIcon_32px },
			{ 48, () => ExplorerResources.DVChartHeaderIcon_48px },
		};
		/// <summary>
		/// Icon: DVChartLegendIcon
		/// </summary>
		public static readonly Icon DVChartLegendIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartLegendIcon_16px },
			{ 24, () => ExplorerResources.DVChartLegendIcon_24px },
			{ 32, () => ExplorerResources.DVChartLegendIcon_32px },
			{ 48, () => ExplorerResources.DVChartLegendIcon_48px },
		};
		/// <summary>
		/// Icon: DVChartPlotAreaIcon
		/// </summary>
		public static readonly Icon DVChartPlotAreaIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartPlotAreaIcon_16px },
			{ 24, () => ExplorerResources.DVChartPlotAreaIcon_24px },
			{ 32, () => ExplorerResources.DVChartPlotAreaIcon_32px },
			{ 48, () => ExplorerResources.DVChartPlotAreaIcon_48px },
		};
		/// <summary>
		/// Icon: DVChartPlotIcon
		/// </summary>
		public static readonly Icon DVChartPlotIcon = new Icon()
		{
			{ 16, () => ExplorerResources.DVChartPlotIcon_16px },
			{ 24, () => ExplorerResources.DVChartPlotIcon_24px },
			{ 32, () => ExplorerResources.DVChartPlotIcon_32px },
			{ 48, () => ExplorerResources.DVChartPlotIcon_48px },
		};
		/// <summary>
		/// Icon: EmbeddedStyleSheets
		/// </summary>
		public static readonly Icon EmbeddedStyleSheets = new Icon()
		{
			{ 16, () => ExplorerResources.EmbeddedStyleSheets_16px },
			{ 24, () => ExplorerResources.EmbeddedStyleSheets_24px },
			{ 32, () => ExplorerResources.EmbeddedStyleSheets_32px },
			{ 48, () => ExplorerResources.EmbeddedStyleSheets_48px },
		};
		/// <summary>
		/// Icon: ReportSmartPanelGeneralIconSmall
		/// </summary>
		public static readonly Icon ReportSmartPanelGeneralIconSmall = new Icon()
		{
			{ 16, () => ExplorerResources.ReportSmartPanelGeneralIconSmall_16px },
			{ 24, () => ExplorerResources.ReportSmartPanelGeneralIconSmall_24px },
			{ 32, () => ExplorerResources.ReportSmartPanelGeneralIconSmall_32px },
			{ 48, () => ExplorerResources.ReportSmartPanelGeneralIconSmall_48px },
		};
		/// <summary>
		/// Icon: ReportSmartPanelParametersIconSmall
		/// </summary>
		public static readonly Icon ReportSmartPanelParametersIconSmall = new Icon()
		{
			{ 16, () => ExplorerResources.ReportSmartPanelParametersIconSmall_16px },
			{ 24, () => ExplorerResources.ReportSmartPanelParametersIconSmall_24px },
			{ 32, () => ExplorerResources.ReportSmartPanelParametersIconSmall_32px },
			{ 48, () => ExplorerResources.ReportSmartPanelParametersIconSmall_48px },
		};
		/// <summary>
		/// Icon: ReportSmartPanelSlicersIconSmall
		/// </summary>
		public static readonly Icon ReportSmartPanelSlicersIconSmall = new Icon()
		{
			{ 16, () => ExplorerResources.ReportSmartPanelSlicersIconSmall_16px },
			{ 24, () => ExplorerResources.ReportSmartPanelSlicersIconSmall_24px },
			{ 32, () => ExplorerResources.ReportSmartPanelSlicersIconSmall_32px },
			{ 48, () => ExplorerResources.ReportSmartPanelSlicersIconSmall_48px },
		};
		/// <summary>
		/// Icon: SharedDataSource
		/// </summary>
		public static readonly Icon SharedDataSource = new Icon()
		{
			{ 16, () => ExplorerResources.SharedDataSource_16px },
			{ 24, () => ExplorerResources.SharedDataSource_24px },
			{ 32, () => ExplorerResources.SharedDataSource_32px },
			{ 48, () => ExplorerResources.SharedDataSource_48px },
		};
		/// <summary>
		/// Icon: EditSharedDataSource
		/// </summary>
		public static readonly Icon EditSharedDataSource = new Icon()
		{
			{ 16, () => ExplorerResources.EditSharedDataSource_16px },
			{ 24, () => ExplorerResources.EditSharedDataSource_24px },
			{ 32, () => ExplorerResources.EditSharedDataSource_32px },
			{ 48, () => ExplorerResources.EditSharedDataSource_48px },
		};
		/// <summary>
		/// Icon: SharedDataSourceInvalid
		/// </summary>
		public static readonly Icon SharedDataSourceInvalid = new Icon()
		{
			{ 16, () => ExplorerResources.SharedDataSourceInvalid_16px },
			{ 24, () => ExplorerResources.SharedDataSourceInvalid_24px },
			{ 32, () => ExplorerResources.SharedDataSourceInvalid_32px },
			{ 48, () => ExplorerResources.SharedDataSourceInvalid_48px },
		};
		/// <summary>
		/// Icon: ArFieldsNode
		/// </summary>
		public static readonly Icon ArFieldsNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArFieldsNode_16px },
			{ 24, () => ExplorerResources.ArFieldsNode_24px },
			{ 32, () => ExplorerResources.ArFieldsNode_32px },
			{ 48, () => ExplorerResources.ArFieldsNode_48px },
		};
		/// <summary>
		/// Icon: ArParametersNode
		/// </summary>
		public static readonly Icon ArParametersNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArParametersNode_16px },
			{ 24, () => ExplorerResources.ArParametersNode_24px },
			{ 32, () => ExplorerResources.ArParametersNode_32px },
			{ 48, () => ExplorerResources.ArParametersNode_48px },
		};
		/// <summary>
		/// Icon: CmdARProperties
		/// </summary>
		public static readonly Icon CmdARProperties = new Icon()
		{
			{ 16, () => ExplorerResources.CmdARProperties_16px },
			{ 24, () => ExplorerResources.CmdARProperties_24px },
			{ 32, () => ExplorerResources.CmdARProperties_32px },
			{ 48, () => ExplorerResources.CmdARProperties_48px },
		};
		/// <summary>
		/// Icon: CmdARReport
		/// </summary>
		public static readonly Icon CmdARReport = new Icon()
		{
			{ 16, () => ExplorerResources.CmdARReport_16px },
			{ 24, () => ExplorerResources.CmdARReport_24px },
			{ 32, () => ExplorerResources.CmdARReport_32px },
			{ 48, () => ExplorerResources.CmdARReport_48px },
		};
		/// <summary>
		/// Icon: CmdSectionDetail
		/// </summary>
		public static readonly Icon CmdSectionDetail = new Icon()
		{
			{ 16, () => ExplorerResources.CmdSectionDetail_16px },
			{ 24, () => ExplorerResources.CmdSectionDetail_24px },
			{ 32, () => ExplorerResources.CmdSectionDetail_32px },
			{ 48, () => ExplorerResources.CmdSectionDetail_48px },
		};
		/// <summary>
		/// Icon: CmdSectionFooter
		/// </summary>
		public static readonly Icon CmdSectionFooter = new Icon()
		{
			{ 16, () => ExplorerResources.CmdSectionFooter_16px },
			{ 24, () => ExplorerResources.CmdSectionFooter_24px },
			{ 32, () => ExplorerResources.CmdSectionFooter_32px },
			{ 48, () => ExplorerResources.CmdSectionFooter_48px },
		};
		/// <summary>
		/// Icon: CmdSectionHeader
		/// </summary>
		public static readonly Icon CmdSectionHeader = new Icon()
		{
			{ 16, () => ExplorerResources.CmdSectionHeader_16px },
			{ 24, () => ExplorerResources.CmdSectionHeader_24px },
			{ 32, () => ExplorerResources.CmdSectionHeader_32px },
			{ 48, () => ExplorerResources.CmdSectionHeader_48px },
		};
		/// <summary>
		/// Icon: CmdCalculatedFields
		/// </summary>
		public static readonly Icon CmdCalculatedFields = new Icon()
		{
			{ 16, () => ExplorerResources.CmdCalculatedFields_16px },
			{ 24, () => ExplorerResources.CmdCalculatedFields_24px },
			{ 32, () => ExplorerResources.CmdCalculatedFields_32px },
			{ 48, () => ExplorerResources.CmdCalculatedFields_48px },
		};
		/// <summary>
		/// Icon: ArXmlArrowNode
		/// </summary>
		public static readonly Icon ArXmlArrowNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArXmlArrowNode_16px },
			{ 24, () => ExplorerResources.ArXmlArrowNode_24px },
			{ 32, () => ExplorerResources.ArXmlArrowNode_32px },
			{ 48, () => ExplorerResources.ArXmlArrowNode_48px },
		};
		/// <summary>
		/// Icon: ArXmlAttributeFieldNode
		/// </summary>
		public static readonly Icon ArXmlAttributeFieldNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArXmlAttributeFieldNode_16px },
			{ 24, () => ExplorerResources.ArXmlAttributeFieldNode_24px },
			{ 32, () => ExplorerResources.ArXmlAttributeFieldNode_32px },
			{ 48, () => ExplorerResources.ArXmlAttributeFieldNode_48px },
		};
		/// <summary>
		/// Icon: ArXmlFieldNode
		/// </summary>
		public static readonly Icon ArXmlFieldNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArXmlFieldNode_16px },
			{ 24, () => ExplorerResources.ArXmlFieldNode_24px },
			{ 32, () => ExplorerResources.ArXmlFieldNode_32px },
			{ 48, () => ExplorerResources.ArXmlFieldNode_48px },
		};
		/// <summary>
		/// Icon: ArControlNode
		/// </summary>
		public static readonly Icon ArControlNode = new Icon()
		{
			{ 16, () => ExplorerResources.ArControlNode_16px },
			{ 24, () => ExplorerResources.ArControlNode_24px },
			{ 32, () => ExplorerResources.ArControlNode_32px },
			{ 48, () => ExplorerResources.ArControlNode_48px },
		};
	}
}
