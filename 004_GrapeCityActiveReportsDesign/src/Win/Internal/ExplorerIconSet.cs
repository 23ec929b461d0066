/*
 * Provides a fixed catalogue of explorer icons. Each one is an Icon built with a collection
 * initializer that maps a pixel size of 16, 24, 32 or 48 to a lambda returning the matching
 * ExplorerResources property. Because each size holds a lambda rather than the resource value, no
 * resource getter runs while these fields are initialized. A getter runs only when code holding
 * the Icon invokes the lambda for that size. All fields are static readonly and are set by the
 * type initializer on first use of the class, so every caller shares the same Icon instances.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds only static fields, so it is used through the type name and an instance adds nothing.
	/// To add an icon, add a field in the same shape: the four sizes keyed as integers, each paired
	/// with a lambda over the resource whose name ends in that size and px.
	/// </summary>
	internal class ExplorerIconSet
	{
		/// <summary>
		/// Each brace pair becomes one Add(size, lambda) call on the new Icon, in the order
		/// written. So Icon must expose an Add that accepts an int and a parameterless delegate
		/// returning the resource type.
		/// </summary>
		public static readonly Icon CmdEmbeddedImages = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdEmbededImages_16px; } },
			{ 24, () => { return ExplorerResources.CmdEmbededImages_24px; } },
			{ 32, () => { return ExplorerResources.CmdEmbededImages_32px; } },
			{ 48, () => { return ExplorerResources.CmdEmbededImages_48px; } },
		};

		/// <summary>
		/// The integer key is the only link between a requested size and its image. For example,
		/// keying 24 to CmdReport_32px would pair the size 24 with the 32-pixel image, so each key
		/// must match the suffix of the resource it returns.
		/// </summary>
		public static readonly Icon CmdReport = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdReport_16px; } },
			{ 24, () => { return ExplorerResources.CmdReport_24px; } },
			{ 32, () => { return ExplorerResources.CmdReport_32px; } },
			{ 48, () => { return ExplorerResources.CmdReport_48px; } },
		};

		/// <summary>
		/// Readonly fixes only the field reference, not the contents of the Icon. Within this
		/// class, the initializer is the only place that fills it.
		/// </summary>
		public static readonly Icon CoreDataExplorerDataSource = new Icon()
		{
			{ 16, () => { return ExplorerResources.CoreDataExplorerDataSource_16px; } },
			{ 24, () => { return ExplorerResources.CoreDataExplorerDataSource_24px; } },
			{ 32, () => { return ExplorerResources.CoreDataExplorerDataSource_32px; } },
			{ 48, () => { return ExplorerResources.CoreDataExplorerDataSource_48px; } },
		};

		/// <summary>
		/// Callers refer to these fields by name as they stand, so renaming one, such as dataset,
		/// breaks each reference to it.
		/// </summary>
		public static readonly Icon dataset = new Icon()
		{
			{ 16, () => { return ExplorerResources.dataset_16px; } },
			{ 24, () => { return ExplorerResources.dataset_24px; } },
			{ 32, () => { return ExplorerResources.dataset_32px; } },
			{ 48, () => { return ExplorerResources.dataset_48px; } },
		};

		/// <summary>
		/// The six DVChart fields from here through DVChartPlotIcon follow one pattern and differ
		/// only in the resource base name. Keep all four sizes when adding a sibling so that each
		/// of them answers the same size set.
		/// </summary>
		public static readonly Icon DVChartAxisIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartAxisIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartAxisIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartAxisIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartAxisIcon_48px; } },
		};

		public static readonly Icon DVChartFooterIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartFooterIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartFooterIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartFooterIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartFooterIcon_48px; } },
		};

		public static readonly Icon DVChartHeaderIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartHeaderIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartHeaderIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartHeaderIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartHeaderIcon_48px; } },
		};

		public static readonly Icon DVChartLegendIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartLegendIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartLegendIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartLegendIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartLegendIcon_48px; } },
		};

		public static readonly Icon DVChartPlotAreaIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartPlotAreaIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartPlotAreaIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartPlotAreaIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartPlotAreaIcon_48px; } },
		};

		public static readonly Icon DVChartPlotIcon = new Icon()
		{
			{ 16, () => { return ExplorerResources.DVChartPlotIcon_16px; } },
			{ 24, () => { return ExplorerResources.DVChartPlotIcon_24px; } },
			{ 32, () => { return ExplorerResources.DVChartPlotIcon_32px; } },
			{ 48, () => { return ExplorerResources.DVChartPlotIcon_48px; } },
		};

		public static readonly Icon EmbeddedStyleSheets = new Icon()
		{
			{ 16, () => { return ExplorerResources.EmbeddedStyleSheets_16px; } },
			{ 24, () => { return ExplorerResources.EmbeddedStyleSheets_24px; } },
			{ 32, () => { return ExplorerResources.EmbeddedStyleSheets_32px; } },
			{ 48, () => { return ExplorerResources.EmbeddedStyleSheets_48px; } },
		};

		/// <summary>
		/// The Small in this name belongs to the resource name and does not limit the sizes. This
		/// field still maps all of 16, 24, 32 and 48, as every field in the class does.
		/// </summary>
		public static readonly Icon ReportSmartPanelGeneralIconSmall = new Icon()
		{
			{ 16, () => { return ExplorerResources.ReportSmartPanelGeneralIconSmall_16px; } },
			{ 24, () => { return ExplorerResources.ReportSmartPanelGeneralIconSmall_24px; } },
			{ 32, () => { return ExplorerResources.ReportSmartPanelGeneralIconSmall_32px; } },
			{ 48, () => { return ExplorerResources.ReportSmartPanelGeneralIconSmall_48px; } },
		};

		public static readonly Icon ReportSmartPanelParametersIconSmall = new Icon()
		{
			{ 16, () => { return ExplorerResources.ReportSmartPanelParametersIconSmall_16px; } },
			{ 24, () => { return ExplorerResources.ReportSmartPanelParametersIconSmall_24px; } },
			{ 32, () => { return ExplorerResources.ReportSmartPanelParametersIconSmall_32px; } },
			{ 48, () => { return ExplorerResources.ReportSmartPanelParametersIconSmall_48px; } },
		};

		public static readonly Icon ReportSmartPanelSlicersIconSmall = new Icon()
		{
			{ 16, () => { return ExplorerResources.ReportSmartPanelSlicersIconSmall_16px; } },
			{ 24, () => { return ExplorerResources.ReportSmartPanelSlicersIconSmall_24px; } },
			{ 32, () => { return ExplorerResources.ReportSmartPanelSlicersIconSmall_32px; } },
			{ 48, () => { return ExplorerResources.ReportSmartPanelSlicersIconSmall_48px; } },
		};

		/// <summary>
		/// SharedDataSource, EditSharedDataSource and SharedDataSourceInvalid are three separate
		/// Icon objects. Choosing among them is left to the code reading these fields, since
		/// nothing in this class switches between them.
		/// </summary>
		public static readonly Icon SharedDataSource = new Icon()
		{
			{ 16, () => { return ExplorerResources.SharedDataSource_16px; } },
			{ 24, () => { return ExplorerResources.SharedDataSource_24px; } },
			{ 32, () => { return ExplorerResources.SharedDataSource_32px; } },
			{ 48, () => { return ExplorerResources.SharedDataSource_48px; } },
		};

		public static readonly Icon EditSharedDataSource = new Icon()
		{
			{ 16, () => { return ExplorerResources.EditSharedDataSource_16px; } },
			{ 24, () => { return ExplorerResources.EditSharedDataSource_24px; } },
			{ 32, () => { return ExplorerResources.EditSharedDataSource_32px; } },
			{ 48, () => { return ExplorerResources.EditSharedDataSource_48px; } },
		};

		public static readonly Icon SharedDataSourceInvalid = new Icon()
		{
			{ 16, () => { return ExplorerResources.SharedDataSourceInvalid_16px; } },
			{ 24, () => { return ExplorerResources.SharedDataSourceInvalid_24px; } },
			{ 32, () => { return ExplorerResources.SharedDataSourceInvalid_32px; } },
			{ 48, () => { return ExplorerResources.SharedDataSourceInvalid_48px; } },
		};

		/// <summary>
		/// The lambdas capture nothing, so each one only reads a static ExplorerResources property
		/// when called. Calling the same lambda twice reads the property twice, and whether that
		/// yields a new image object depends on ExplorerResources.
		/// </summary>
		public static readonly Icon ArFieldsNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArFieldsNode_16px; } },
			{ 24, () => { return ExplorerResources.ArFieldsNode_24px; } },
			{ 32, () => { return ExplorerResources.ArFieldsNode_32px; } },
			{ 48, () => { return ExplorerResources.ArFieldsNode_48px; } },
		};

		public static readonly Icon ArParametersNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArParametersNode_16px; } },
			{ 24, () => { return ExplorerResources.ArParametersNode_24px; } },
			{ 32, () => { return ExplorerResources.ArParametersNode_32px; } },
			{ 48, () => { return ExplorerResources.ArParametersNode_48px; } },
		};

		public static readonly Icon CmdARProperties = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdARProperties_16px; } },
			{ 24, () => { return ExplorerResources.CmdARProperties_24px; } },
			{ 32, () => { return ExplorerResources.CmdARProperties_32px; } },
			{ 48, () => { return ExplorerResources.CmdARProperties_48px; } },
		};

		public static readonly Icon CmdARReport = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdARReport_16px; } },
			{ 24, () => { return ExplorerResources.CmdARReport_24px; } },
			{ 32, () => { return ExplorerResources.CmdARReport_32px; } },
			{ 48, () => { return ExplorerResources.CmdARReport_48px; } },
		};

		/// <summary>
		/// Static field initializers run in the order they appear in the text. So the order of
		/// these section fields decides only which Icon is built first during type initialization,
		/// and has no effect on lookups afterwards.
		/// </summary>
		public static readonly Icon CmdSectionDetail = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdSectionDetail_16px; } },
			{ 24, () => { return ExplorerResources.CmdSectionDetail_24px; } },
			{ 32, () => { return ExplorerResources.CmdSectionDetail_32px; } },
			{ 48, () => { return ExplorerResources.CmdSectionDetail_48px; } },
		};

		public static readonly Icon CmdSectionFooter = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdSectionFooter_16px; } },
			{ 24, () => { return ExplorerResources.CmdSectionFooter_24px; } },
			{ 32, () => { return ExplorerResources.CmdSectionFooter_32px; } },
			{ 48, () => { return ExplorerResources.CmdSectionFooter_48px; } },
		};

		public static readonly Icon CmdSectionHeader = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdSectionHeader_16px; } },
			{ 24, () => { return ExplorerResources.CmdSectionHeader_24px; } },
			{ 32, () => { return ExplorerResources.CmdSectionHeader_32px; } },
			{ 48, () => { return ExplorerResources.CmdSectionHeader_48px; } },
		};

		public static readonly Icon CmdCalculatedFields = new Icon()
		{
			{ 16, () => { return ExplorerResources.CmdCalculatedFields_16px; } },
			{ 24, () => { return ExplorerResources.CmdCalculatedFields_24px; } },
			{ 32, () => { return ExplorerResources.CmdCalculatedFields_32px; } },
			{ 48, () => { return ExplorerResources.CmdCalculatedFields_48px; } },
		};

		/// <summary>
		/// ArXmlArrowNode, ArXmlAttributeFieldNode and ArXmlFieldNode each map their own resources
		/// at every size, with no lambda or resource shared between them.
		/// </summary>
		public static readonly Icon ArXmlArrowNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArXmlArrowNode_16px; } },
			{ 24, () => { return ExplorerResources.ArXmlArrowNode_24px; } },
			{ 32, () => { return ExplorerResources.ArXmlArrowNode_32px; } },
			{ 48, () => { return ExplorerResources.ArXmlArrowNode_48px; } },
		};

		public static readonly Icon ArXmlAttributeFieldNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArXmlAttributeFieldNode_16px; } },
			{ 24, () => { return ExplorerResources.ArXmlAttributeFieldNode_24px; } },
			{ 32, () => { return ExplorerResources.ArXmlAttributeFieldNode_32px; } },
			{ 48, () => { return ExplorerResources.ArXmlAttributeFieldNode_48px; } },
		};

		public static readonly Icon ArXmlFieldNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArXmlFieldNode_16px; } },
			{ 24, () => { return ExplorerResources.ArXmlFieldNode_24px; } },
			{ 32, () => { return ExplorerResources.ArXmlFieldNode_32px; } },
			{ 48, () => { return ExplorerResources.ArXmlFieldNode_48px; } },
		};

		/// <summary>
		/// No field refers to another, so a new icon can go anywhere in the class without changing
		/// initialization results. Its name only has to be unique within the class.
		/// </summary>
		public static readonly Icon ArControlNode = new Icon()
		{
			{ 16, () => { return ExplorerResources.ArControlNode_16px; } },
			{ 24, () => { return ExplorerResources.ArControlNode_24px; } },
			{ 32, () => { return ExplorerResources.ArControlNode_32px; } },
			{ 48, () => { return ExplorerResources.ArControlNode_48px; } },
		};
	}
}
