/*
 * Modal property editor that runs the group-editing command for the fixed page owning a
 * DesignFixedLayout. It follows the layout's parent to a PageDescriptor and then to a FixedPage,
 * and falls back to the base editor if any link is missing. EditGroup runs with argument { 0 }
 * through a PropertyItemProvider. When a code-DOM package service is available, the command runs
 * inside its system-aware DPI scope, and the page's Grouping is returned as the edited value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class GroupingUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object nodeInfo)
		{
			if (context.Instance == null || !(context.Instance is DesignFixedLayout))
				return base.EditValue(context, provider, nodeInfo);
			FixedPage page = null;
			if (((DesignFixedLayout)context.Instance).Parent is PageDescriptor parent)
				page = parent.Parent as FixedPage;
			if (page == null)
				return base.EditValue(context, provider, nodeInfo);

			// The service is requested under IPackageService first and then under its own type; if
			// neither yields one, the command runs directly.
			ICodeDomPackageService packageService = provider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (packageService == null)
				packageService = provider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;

			PropertyItemProvider pip = PropertyItemProvider.Create(page);
			if (packageService != null)
				packageService.RunInSystemAwareDpiScope(() =>
					{
						pip.ExecuteCommand(ReportDesignerCommands.EditGroup, new[] { 0 }, out _);
					});
			else
				pip.ExecuteCommand(ReportDesignerCommands.EditGroup, new int[] { 0 }, out _);

			// The command's own result is discarded; the page's Grouping after the edit is what
			// the property receives.
			return page.Grouping;
		}
	}
}
