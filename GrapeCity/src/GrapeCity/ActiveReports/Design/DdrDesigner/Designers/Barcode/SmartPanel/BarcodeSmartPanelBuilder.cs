/*
 * Assembles the barcode smart panel as a wizard group of seven pages: General, symbology settings,
 * Appearance, Format, Visibility, Navigation and Data Output. Each page is wrapped in a WizardStep
 * that takes the shared group, the page, a page title, a step title and an image, all from
 * BarcodeSmartPanel resources. The group itself is returned as the IWizardNavigator.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal static class BarcodeSmartPanelBuilder
    {
        /// <summary>
        /// The static constructor runs before CreateHomePageWizard is first called.
        /// EmbeddedResourceManager.InjectTo is therefore applied to BarcodeSmartPanel before any of
        /// its resources are read here.
        /// </summary>
        static BarcodeSmartPanelBuilder()
        {
            EmbeddedResourceManager.InjectTo(typeof(BarcodeSmartPanel));
        }

        public static IWizardNavigator CreateHomePageWizard(BarcodeDesigner designer)
        {
            // The report item's Site is the service provider handed to the group.
            var serviceProvider = designer.ReportItem.Site;
            var group = new WizardGroup(null, null, serviceProvider);

            // Steps are added in the order General, settings, Appearance, Format, Visibility,
            // Navigation, Data Output. Each call creates new page instances, so two wizards never
            // share a page object.
            group.Steps.Add(new WizardStep(
                group,
                new BarcodeGeneralPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelGeneralPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelGeneralTitle,
                BarcodeSmartPanel.General_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeSymbologyPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelSettingsPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelSettingsTitle,
                BarcodeSmartPanel.Settings_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeAppearancePage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelAppearancePageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelAppearanceTitle,
                BarcodeSmartPanel.Appearance_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeFormatPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelFormatPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelFormatTitle,
                BarcodeSmartPanel.Format_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeVisibilityPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelVisibilityPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelVisibilityTitle,
                BarcodeSmartPanel.Visibility_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeNavigationPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelNavigationPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelNavigationTitle,
                BarcodeSmartPanel.Navigation_16));

            group.Steps.Add(new WizardStep(
                group,
                new BarcodeDataOutputPage(designer),
                BarcodeSmartPanel.BarcodeSmartPanelDataOutputPageTitle,
                BarcodeSmartPanel.BarcodeSmartPanelDataOutputTitle,
                BarcodeSmartPanel.DataOutput_16));

            return group;
        }
    }
}
