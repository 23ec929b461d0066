/*
 * Builds the wizard groups that make up the chart designer's smart panel: a top-level group for
 * the chart and child groups for its data, appearance, axes, legend, grouping and palette pages.
 * Every builder makes a WizardGroup tied to the report item's Site, adds WizardSteps that each
 * wrap a page built around the same ChartDesigner, and returns the group. Several builders read
 * designer.SmartPanelTarget to pick the opening step, and the routing is layered: the main group
 * opens the appearance, axes or legend step, and the matching child builder opens the specific
 * page for the same target. Resource strings supply step titles, names and icons.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Stateless factory; each call returns a new group with new page instances, so callers do not
	/// share pages between panels.
	/// </summary>
	internal static class ChartSmartPanelBuilder
	{
		/// <summary>
		/// As a C# static constructor this runs once, before any builder below first executes, so
		/// the five resource types are handed to the embedded resource manager before any step
		/// reads their titles or icons.
		/// </summary>
		static ChartSmartPanelBuilder()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
				typeof(ChartHomeSmartPanel),
				typeof(ChartDataSmartPanel),
				typeof(ChartAppearanceSmartPanel),
				typeof(ChartAxesSmartPanel),
				typeof(ChartLegendSmartPanel)
			);
		}

		/// <summary>
		/// Returns the top-level group: home, gallery, data, appearance, axes and legend steps,
		/// then a data output step.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildMainSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			// The home step passes the same resource string as both its title and its name.
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartHomePage(designer), ChartHomeSmartPanel.ChartSmartPanelHomePageTitle, ChartHomeSmartPanel.ChartSmartPanelHomePageTitle, CommonSmartPanel.Home));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGalleryPage(designer), ChartHomeSmartPanel.ChartSmartPanelGalleryTitle, ChartHomeSmartPanel.ChartSmartPanelGalleryName, ChartHomeSmartPanel.Chart_Gallery_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataHomePage(designer), ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSmartPanelDataName, ChartHomeSmartPanel.Data_16));
			// The appearance, axes and legend steps are kept in locals so that one of them can be
			// made the current step below.
			var appearanceStep = new DesignerActionUI.WizardStep(wg, new ChartAppearanceHomePage(designer), ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartSmartPanelAppearanceName, ChartHomeSmartPanel.Appearance_16);
			wg.Steps.Add(appearanceStep);
			var axesStep = new DesignerActionUI.WizardStep(wg, new ChartAxesHomePage(designer), ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartSmartPanelAxesName, ChartHomeSmartPanel.Axes_16);
			wg.Steps.Add(axesStep);
			var legendStep = new DesignerActionUI.WizardStep(wg, new ChartLegendHomePage(designer), ChartLegendSmartPanel.ChartSmartPanelLegendTitle, ChartLegendSmartPanel.ChartSmartPanelLegendName, ChartHomeSmartPanel.Legend_16);
			wg.Steps.Add(legendStep);

			// The target sends the panel toward the area the user picked; the child builders then
			// open the exact page. A Legend target opens the legend step here and its style page
			// in BuildLegendChildSmartPanel. PlotArea or Title opens appearance, and
			// BuildAppearanceChildSmartPanel opens the plot area or title page. Any axis target or
			// ReferenceLine opens axes. Any other target leaves CurrentStep unset.
			if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.Legend)
				wg.CurrentStep = legendStep;
			else if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.PlotArea || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.Title)
				wg.CurrentStep = appearanceStep;
			else if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLabel || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLine || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXTitle
				|| designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLabel || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLine || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYTitle
				|| designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.ReferenceLine)
				wg.CurrentStep = axesStep;

			// The data output step is added after CurrentStep is chosen; selection holds a step
			// reference, so appending later does not change which step is current.
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataOutputPage(designer), ChartDataSmartPanel.ChartSmartPanelDataOutputPageTitle, ChartDataSmartPanel.ChartSmartPanelDataOutputName, CommonSmartPanel.Data_Output_16));

			return wg;
		}

		/// <summary>
		/// Single-step group for the chart's data filters.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildFiltersSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			// ChartSmartPanelDataTitle is used as a format string with one argument here, filled
			// with the filters label; the main panel uses the same resource unformatted.
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataFiltersPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartHomeSmartPanel.ChartFiltersLabelTitle), ChartHomeSmartPanel.ChartFiltersLabelTitle, CommonSmartPanel.Filters_16));
			return wg;
		}

		/// <summary>
		/// Single-step group listing the chart's series groups, titled the same way as the filters
		/// panel.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildSeriesGroupingSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartSeriesGroupingListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSeriesGroupsLabelTitle), ChartDataSmartPanel.ChartSeriesGroupsLabelTitle, ChartDataSmartPanel.SeriesGroups_16));
			return wg;
		}

		/// <summary>
		/// Single-step group listing the chart's category groups.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildCategoryGroupingSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartCategoryGroupingListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartCategoryGroupsLabelTitle), ChartDataSmartPanel.ChartCategoryGroupsLabelTitle, ChartDataSmartPanel.CategoryGroups_16));
			return wg;
		}

		/// <summary>
		/// Single-step group listing the series values, using the same page type as the second step
		/// of BuildDataChildSmartPanel.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildDataValuesSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartSeriesListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSmartPanelSeriesValuesTitle), ChartDataSmartPanel.ChartSmartPanelSeriesValuesTitle, ChartDataSmartPanel.Values_16));
			return wg;
		}

		/// <summary>
		/// Data section with six steps: general, series values, category groups, series groups,
		/// filters and data output. Every title is the data format string filled with that step's
		/// own label. No current step is chosen.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildDataChildSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(
				wg, new ChartGeneralPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, CommonSmartPanel.General),
				CommonSmartPanel.General, TableSmartPanel.General_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartSeriesListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSmartPanelSeriesValuesTitle), ChartDataSmartPanel.ChartSmartPanelSeriesValuesTitle, ChartDataSmartPanel.Values_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartCategoryGroupingListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartCategoryGroupsLabelTitle), ChartDataSmartPanel.ChartCategoryGroupsLabelTitle, ChartDataSmartPanel.CategoryGroups_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartSeriesGroupingListPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSeriesGroupsLabelTitle), ChartDataSmartPanel.ChartSeriesGroupsLabelTitle, ChartDataSmartPanel.SeriesGroups_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataFiltersPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartHomeSmartPanel.ChartFiltersLabelTitle), ChartHomeSmartPanel.ChartFiltersLabelTitle, CommonSmartPanel.Filters_16));
			// Unlike the main panel, this data output step formats its title from the output name
			// and not from the output page title resource.
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataOutputPage(designer), string.Format(ChartDataSmartPanel.ChartSmartPanelDataTitle, ChartDataSmartPanel.ChartSmartPanelDataOutputName), ChartDataSmartPanel.ChartSmartPanelDataOutputName, CommonSmartPanel.Data_Output_16));
			return wg;
		}

		/// <summary>
		/// Steps for a single series taken from the series list page: values, style, markers, point
		/// labels, action and data output. Each page gets the designer and the list page it was
		/// opened from. Each step passes only a title and an icon.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildSeriesValuesChildSmartPanel(ChartSeriesListPage page, ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesEditPage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesValuesTitle, ChartDataSmartPanel.Values_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesStylePage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesStyleTitle, ChartDataSmartPanel.Values_Style_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesMarkersPage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesMarkersTitle, ChartDataSmartPanel.Values_DataMarkers_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesPointLabelsPage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesLablesTitle, ChartDataSmartPanel.Values_PointLabels_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesActionPage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesActionTitle, CommonSmartPanel.Action_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartDataSeriesValuesDataOutputPage(designer, page), ChartDataSmartPanel.ChartSmartPanelSeriesValuesDataOutputTitle, CommonSmartPanel.Data_Output_16));

			return wg;
		}

		/// <summary>
		/// Category group pages: general, filters, sorting and data output. The ChartGroups*Page
		/// types also serve BuildSeriesGroupingChildSmartPanel. The two builders differ only in the
		/// parent list page type and in their title and icon resources.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildCategoryGroupingChildSmartPanel(ChartCategoryGroupingListPage page, ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsGeneralPage(designer, page), ChartDataSmartPanel.ChartCategoryGroupsGeneralLabelTitle, ChartDataSmartPanel.CategoryGroups_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsFiltersPage(designer, page), ChartDataSmartPanel.ChartCategoryGroupsFiltersLabelTitle, CommonSmartPanel.Filters_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsSortingPage(designer, page), ChartDataSmartPanel.ChartCategoryGroupsSortingLabelTitle, CommonSmartPanel.Sorting_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsDataOutputPage(designer, page), ChartDataSmartPanel.ChartCategoryGroupsDataOutputLabelTitle, CommonSmartPanel.Data_Output_16));

			return wg;
		}

		/// <summary>
		/// Same four group pages as the category builder, built from a series grouping list page
		/// and labelled with the series group resources.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildSeriesGroupingChildSmartPanel(ChartSeriesGroupingListPage page, ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsGeneralPage(designer, page), ChartDataSmartPanel.ChartSeriesGroupsGeneralLabelTitle, ChartDataSmartPanel.SeriesGroups_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsFiltersPage(designer, page), ChartDataSmartPanel.ChartSeriesGroupsFiltersLabelTitle, CommonSmartPanel.Filters_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsSortingPage(designer, page), ChartDataSmartPanel.ChartSeriesGroupsSortingLabelTitle, CommonSmartPanel.Sorting_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGroupsDataOutputPage(designer, page), ChartDataSmartPanel.ChartSeriesGroupsDataOutputLabelTitle, CommonSmartPanel.Data_Output_16));

			return wg;
		}

		/// <summary>
		/// Appearance section: gallery, title, palette, chart area, plot area and 3D effect, each
		/// titled by filling the appearance format string with the page's label.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildAppearanceChildSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartGalleryPage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartHomeSmartPanel.ChartSmartPanelGalleryName), ChartHomeSmartPanel.ChartSmartPanelGalleryName, ChartHomeSmartPanel.Chart_Gallery_16));
			// The title and plot area steps are kept in locals because they are the only ones that
			// can be opened directly from the designer's target.
			var titleStep = new DesignerActionUI.WizardStep(wg, new ChartAppearanceTitlePage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearanceTitlePageTitle),
				ChartAppearanceSmartPanel.ChartAppearanceTitlePageTitle, ChartAppearanceSmartPanel.Title_16);
			wg.Steps.Add(titleStep);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAppearancePalettePage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearancePalettePageTitle), ChartAppearanceSmartPanel.ChartAppearancePalettePageTitle, ChartAppearanceSmartPanel.Palette_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAppearanceChartAreaPage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearanceChartAreaPageTitle),
				ChartAppearanceSmartPanel.ChartAppearanceChartAreaPageTitle, ChartAppearanceSmartPanel.Chart_Area_16));
			var plotAreaStep = new DesignerActionUI.WizardStep(wg, new ChartAppearancePlotAreaPage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearancePlotAreaPageTitle),
				ChartAppearanceSmartPanel.ChartAppearancePlotAreaPageTitle, ChartAppearanceSmartPanel.Plot_Area_16);
			wg.Steps.Add(plotAreaStep);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAppearance3DEffectPage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearance3DEffectPageTitle), ChartAppearanceSmartPanel.ChartAppearance3DEffectPageTitle, ChartAppearanceSmartPanel._3D_Effect_16));

			// Completes the routing started in BuildMainSmartPanel. A PlotArea target opens the
			// plot area page and a Title target opens the title page. With any other target
			// CurrentStep is not set.
			if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.PlotArea)
				wg.CurrentStep = plotAreaStep;
			else if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.Title)
				wg.CurrentStep = titleStep;

			return wg;
		}

		/// <summary>
		/// Axes section with one step per axis. Both steps use ChartAxisHomePage and differ only in
		/// the TargetAxis value.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildAxesChildSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			var XAxis = new DesignerActionUI.WizardStep(wg, new ChartAxisHomePage(designer, TargetAxis.X), ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesGeneralSmartPanel.Axes_X_16);
			wg.Steps.Add(XAxis);
			var YAxis = new DesignerActionUI.WizardStep(wg, new ChartAxisHomePage(designer, TargetAxis.Y), ChartAxesSmartPanel.ChartYAxisHomePageTitle, ChartAxesGeneralSmartPanel.Axes_Y_16);
			wg.Steps.Add(YAxis);

			// X label, line or title targets open the X step. The Y targets and ReferenceLine open
			// the Y step. Other targets leave CurrentStep unset.
			if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLabel || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLine
				|| designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXTitle)
					wg.CurrentStep = XAxis;
			else if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLabel || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLine
				|| designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYTitle || designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.ReferenceLine)
					wg.CurrentStep = YAxis;

			return wg;
		}

		/// <summary>
		/// X axis pages built on the report item's CategoryAxis. Every page here receives true as
		/// its flag argument, and the title page also receives null.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildXAxisChildSmartPanel(ChartDesigner designer)
		{
			var axis = designer.ReportItem.CategoryAxis.Axis;
			var component = designer.ReportItem;

			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);

			// ChartSmartPanelAxesTitle is formatted with two arguments, the X axis heading and the
			// page's own title, for example heading plus title for this step.
			var titleStep = new DesignerActionUI.WizardStep(wg, new ChartAxisTitlePage(designer, true, null), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisTitlePageTitle), ChartAxesSmartPanel.ChartXAxisTitlePageTitle, ChartAxesSmartPanel.Title_16);
			wg.Steps.Add(titleStep);

			// A DesignAxis wraps the category axis and the report item. Its Style is edited
			// through a StyleDesigner sited like the group. That one StyleDesigner instance is
			// passed to both the line style page and the labels page below, so both pages work on
			// the same style object.
			var styleDesigner = new StyleDesigner(new DesignAxis(axis, component).Style, component) { Site = designer.ReportItem.Site };
			var LineStep = new DesignerActionUI.WizardStep(
				wg, new ChartAxisStylePage(styleDesigner, designer, true), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisLineStylePageTitle),
				ChartAxesSmartPanel.ChartXAxisLineStylePageTitle, ChartAxesSmartPanel.LineStyle_16);
			wg.Steps.Add(LineStep);

			var labelsStep = new DesignerActionUI.WizardStep(wg, new ChartAxisLabelsPage(styleDesigner, designer, true), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisLabelsPageTitle), ChartAxesSmartPanel.ChartXAxisLabelsPageTitle, ChartAxesSmartPanel.Labels_16);
			wg.Steps.Add(labelsStep);
			// The gridline, scale and other steps need no style designer and take only the
			// designer and the flag.
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAxisMajorGridlinesPage(designer, true),string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisMajorGridLinesPageTitle), ChartAxesSmartPanel.ChartXAxisMajorGridLinesPageTitle, ChartAxesSmartPanel.Major_Gridlines_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAxisMinorGridlinesPage(designer, true), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisMinorGridLinesPageTitle), ChartAxesSmartPanel.ChartXAxisMinorGridLinesPageTitle, ChartAxesSmartPanel.Minor_Gridlines_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAxisScalePage(designer, true), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisScalePageTitle), ChartAxesSmartPanel.ChartXAxisScalePageTitle, ChartAxesSmartPanel.Scale_16));
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartAxisOtherPage(designer, true), string.Format(ChartAxesSmartPanel.ChartSmartPanelAxesTitle, ChartAxesSmartPanel.ChartXAxisHomePageTitle, ChartAxesSmartPanel.ChartXAxisOtherPageTitle), ChartAxesSmartPanel.ChartXAxisOtherPageTitle, ChartAxesSmartPanel.Other_16));

			// X axis targets open their page directly: AxisXTitle goes to the title step,
			// AxisXLabel to labels and AxisXLine to line style. Any other target leaves
			// CurrentStep unset.
			if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXTitle)
				wg.CurrentStep = titleStep;
			else if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLabel)
				wg.CurrentStep = labelsStep;
			else if(designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisXLine)
				wg.CurrentStep = LineStep;

			return wg;
		}

		/// <summary>
		/// The Y axis group holds a single list page. Its step passes only a title, with no name or
		/// icon. It is made current on every call, whatever the designer's target.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildYAxisChildSmartPanel(ChartDesigner designer)
		{
			var all = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);

			var page = new ChartYAxesListPage(designer);
			var step = new DesignerActionUI.WizardStep(all, page, ChartAxesSmartPanel.ChartYAxisPageTitle);
			all.Steps.Add(step);
			all.CurrentStep = step;

			return all;
		}

		/// <summary>
		/// Legend section with a general step and a style step.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildLegendChildSmartPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartLegendGeneralPage(designer), string.Format(ChartLegendSmartPanel.ChartSmartPanelLegendTitle, ChartLegendSmartPanel.ChartLegendGeneralPageTitle), ChartLegendSmartPanel.ChartLegendGeneralPageTitle, ChartLegendSmartPanel.Legend_16));
			var styleStep = new DesignerActionUI.WizardStep(wg, new ChartLegendStylePage(designer), string.Format(ChartLegendSmartPanel.ChartSmartPanelLegendTitle, ChartLegendSmartPanel.ChartLegendStylePageTitle), ChartLegendSmartPanel.ChartLegendStylePageTitle, ChartLegendSmartPanel.Style_16);
			wg.Steps.Add(styleStep);

			// A Legend target opens the style step rather than the general one, one level below
			// the legend step that BuildMainSmartPanel opened for the same target.
			if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.Legend)
				wg.CurrentStep = styleStep;

			return wg;
		}
		/// <summary>
		/// Single-step group for the custom palette colours page. It reuses the palette icon and
		/// the appearance title format used by BuildAppearanceChildSmartPanel.
		/// </summary>
		public static DesignerActionUI.WizardGroup BuildCustomPaletteColorsPanel(ChartDesigner designer)
		{
			var wg = new DesignerActionUI.WizardGroup(null, null, designer.ReportItem.Site);
			wg.Steps.Add(new DesignerActionUI.WizardStep(wg, new ChartCustomPaletteColorsPage(designer), string.Format(ChartAppearanceSmartPanel.ChartSmartPanelAppearanceTitle, ChartAppearanceSmartPanel.ChartAppearanceCustomPaletteColorsPageTitle), ChartAppearanceSmartPanel.ChartAppearanceCustomPaletteColorsPageTitle, ChartAppearanceSmartPanel.Palette_16));
			return wg;
		}
	}
}
