/*
 * Edits a fixed page's grouping from the property grid by running the data explorer's edit-group
 * command on a provider built for that page, not by editing the passed value. The editor walks
 * from the selected layout up through its page descriptor to the fixed page, and falls back to the
 * base editor if any link is missing. The page's grouping after the command is returned as the new
 * value.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class GroupingUITypeEditor : UITypeEditor
    {
        #region Base Class Overrides

        /// <summary>
        /// Modal style makes the property grid show an ellipsis button that opens a dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context.Instance == null || context.Instance is DesignFixedLayout == false)
                return base.EditValue(context, provider, value);

            FixedPage fixedPage = null;
            PageDescriptor page = (context.Instance as DesignFixedLayout).Parent as PageDescriptor;
            if (page != null)
                fixedPage = page.Parent as FixedPage;

            if (fixedPage == null)
                return base.EditValue(context, provider, value);

            // The service is looked up as IPackageService first, then as ICodeDomPackageService.
            // If neither is found, the command runs without the DPI scope.
            ICodeDomPackageService packageService = provider.GetService(typeof(IPackageService)) as ICodeDomPackageService;

            if (packageService == null)
                packageService = provider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;

            var propertyItemProvider = PropertyItemProvider.Create(fixedPage);
            if (packageService != null)
                packageService.RunInSystemAwareDpiScope(() => { ICollection removed; propertyItemProvider.ExecuteCommand(DataExplorerCommands.EditGroup, new int[] { 0 }, out removed); });
            else
            { ICollection removed; propertyItemProvider.ExecuteCommand(DataExplorerCommands.EditGroup, new int[] { 0 }, out removed); }

            return fixedPage.Grouping;
        }
        #endregion
    }
}
