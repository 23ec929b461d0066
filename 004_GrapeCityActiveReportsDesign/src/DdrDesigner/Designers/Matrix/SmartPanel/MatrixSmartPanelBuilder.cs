using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using SPRs = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Provides methods for creating Smart panels for Matrix.
	/// </summary>
	internal static class MatrixSmartPanelBuilder
	{
		/// <summary>
		/// Runs once, before the first call to any builder here, so every panel built by this class
		/// sees the resource injection already done.
		/// </summary>
		static MatrixSmartPanelBuilder()
		{
			// Registers the embedded Matrix smart-panel resources before any titles or icons are
			// read from SPRs.Matrix below, so the page titles and 16-pixel images resolve when the
			// first panel is built.
			EmbeddedResourceManager.InjectTo(typeof(SPRs.Matrix));
		}

		/// <summary>
		/// Builds the main SmartPanel for the matrix.
		/// </summary>
		public static WizardGroup BuildMainSmartPanel(MatrixDesigner matrixDesigner)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix general page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGeneralPage(matrixDesigner), SPRs.Matrix.MatrixGeneralPageTitle, SPRs.Matrix.MatrixGeneralPageTitleName, SPRs.Matrix.MatrixGeneral_16));
			//Add the matrix visibility page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixVisibilityPage(matrixDesigner), SPRs.Matrix.MatrixVisibilityPageTitle, SPRs.Matrix.MatrixVisibilityPageTitleName, SPRs.Matrix.Visibility_16));
			//Add the matrix navigation page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixNavigationPage(matrixDesigner), SPRs.Matrix.MatrixNavigationPageTitle, SPRs.Matrix.MatrixNavigationPageTitleName, SPRs.Matrix.Navigation_16));
			//Add the matrix filters page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixFilterPage(matrixDesigner), SPRs.Matrix.MatrixFilterPageTitle, SPRs.Matrix.MatrixFilterPageTitleName, SPRs.Common.Filters_16));
			//Add the matrix row groups page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixRowGroupsListPage(matrixDesigner), SPRs.Matrix.MatrixRowGroupsPageTitle, SPRs.Matrix.MatrixRowGroupsPageTitleName, SPRs.Matrix.Row_Groups_16));
			//Add the matrix column groups page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixColumnGroupsListPage(matrixDesigner), SPRs.Matrix.MatrixColumnGroupsPageTitle, SPRs.Matrix.MatrixColumnGroupsPageTitleName, SPRs.Matrix.Column_Groups_16));
			//Add the matrix data output page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixDataOutputPage(matrixDesigner), SPRs.Matrix.MatrixDataOutputPageTitle, SPRs.Matrix.MatrixDataOutputPageTitleName, SPRs.Common.Data_Output_16));

			//Return the SmartPanel
			return wizardGroup;
		}

		/// <summary>
		/// Builds the custom matrix group SmartPanel.
		/// </summary>
		public static WizardGroup BuildRowGroupingSmartPanel(MatrixDesigner matrixDesigner, int selectedGroupIndex)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix row groups page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixRowGroupsListPage(matrixDesigner, selectedGroupIndex), SPRs.Matrix.MatrixRowGroupsPageTitle, SPRs.Matrix.Row_Groups_16));
			//Return the wizard group
			return wizardGroup;
		}

		/// <summary>
		/// Builds the custom matrix group SmartPanel.
		/// </summary>
		public static WizardGroup BuildColumnGroupingSmartPanel(MatrixDesigner matrixDesigner, int selectedGroupIndex)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix column groups page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixColumnGroupsListPage(matrixDesigner, selectedGroupIndex), SPRs.Matrix.MatrixColumnGroupsPageTitle, SPRs.Matrix.Column_Groups_16));
			//Return the wizard group
			return wizardGroup;
		}

		/// <summary>
		/// Builds the filters SmartPanel for the matrix.
		/// </summary>
		public static WizardGroup BuildFiltersSmartPanel(MatrixDesigner matrixDesigner)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix filters page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixFilterPage(matrixDesigner), SPRs.Matrix.MatrixFilterPageTitle, SPRs.Common.Filters_16));
			//Return the wizard group
			return wizardGroup;
		}

		/// <summary>
		/// Builds the row groups SmartPanel for the matrix.
		/// </summary>
		public static WizardGroup BuildRowGroupsSmartPanel(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix general page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsGeneralPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsGeneralPageTitle, SPRs.Matrix.Row_Groups_16));
			//Add the matrix filters page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsFiltersPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsFiltersPageTitle, SPRs.Common.Filters_16));
			//Add the matrix sorting page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsSortingPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsSortingPageTitle, SPRs.Common.Sorting_16));
			//Add the matrix group visibility page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsVisibilityPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsVisibilityPageTitle, SPRs.Matrix.Row_Groups_Visibility_16));
			//Add the matrix data output page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsDataOutputPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsDataOutputPageTitle, SPRs.Common.Data_Output_16));
			//Add the layout page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsLayoutPage(matrixDesigner, owner), SPRs.Matrix.MatrixRowGroupsLayoutPageTitle, SPRs.Common.Data_Output_16));
			//Return the SmartPanel
			return wizardGroup;
		}

		/// <summary>
		/// Builds the column groups SmartPanel for the matrix.
		/// </summary>
		public static WizardGroup BuildColumnGroupsSmartPanel(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
		{
			//Create the wizard group
			WizardGroup wizardGroup = new WizardGroup(null, null, matrixDesigner.ReportItem.Site);
			//Add the matrix general page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsGeneralPage(matrixDesigner, owner), SPRs.Matrix.MatrixColumnGroupsGeneralPageTitle, SPRs.Matrix.Column_Groups_16));
			//Add the matrix filters page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsFiltersPage(matrixDesigner, owner), SPRs.Matrix.MatrixColumnGroupsFiltersPageTitle, SPRs.Common.Filters_16));
			//Add the matrix sorting page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsSortingPage(matrixDesigner, owner), SPRs.Matrix.MatrixColumnGroupsSortingPageTitle, SPRs.Common.Sorting_16));
			//Add the matrix group visibility page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsVisibilityPage(matrixDesigner, owner), SPRs.Matrix.MatrixColumnGroupsVisibilityPageTitle, SPRs.Matrix.Column_Groups_Visibility_16));
			//Add the matrix data output page
			wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MatrixGroupsDataOutputPage(matrixDesigner, owner), SPRs.Matrix.MatrixColumnGroupsDataOutputPageTitle, SPRs.Common.Data_Output_16));
			//Return the SmartPanel
			return wizardGroup;
		}
	}
}
