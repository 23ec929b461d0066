/*
 * Supplies a modal property-grid editor that edits the grouping of a fixed page layout. EditValue
 * walks from the edited layout up to its fixed page, runs the EditGroup command through a property
 * item provider built for that page, and returns the page's Grouping. If the instance is not a
 * layout under a page descriptor under a fixed page, the base editor handles it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools 
{
	internal sealed class GroupingUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.Instance == null || !(context.Instance is DesignFixedLayout))
			{
				return base.EditValue(context, provider, value);
			}
			FixedPage fixedPage = null;
			PageDescriptor pageDescriptor = ((DesignFixedLayout)context.Instance).Parent as PageDescriptor;
			if (pageDescriptor != null)
			{
				fixedPage = pageDescriptor.Parent as FixedPage;
			}
			if (fixedPage == null)
			{
				return base.EditValue(context, provider, value);
			}

			// The service is tried under IPackageService, then ICodeDomPackageService; if neither
			// gives one, the command runs outside the system-aware DPI scope.
			ICodeDomPackageService codeDomPackageService = provider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (codeDomPackageService == null)
			{
				codeDomPackageService = (provider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService);
			}

			PropertyItemProvider propertyItemProvider = PropertyItemProvider.Create(fixedPage);
			if (codeDomPackageService != null)
			{
				codeDomPackageService.RunInSystemAwareDpiScope(delegate
				{
					ICollection collection;
					propertyItemProvider.ExecuteCommand(ReportCommands.EditGroup, new int[1], out collection);
				});
			}
			else
			{
				ICollection collection;
				propertyItemProvider.ExecuteCommand(ReportCommands.EditGroup, new int[1], out collection);
			}
			// The incoming value is ignored; the result is read back from the page after the
			// command runs.
			return fixedPage.Grouping;
		}
	}
}
