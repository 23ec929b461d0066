/*
 * Base for smart panel pages that edit one report control: it keeps the control's designer, casts
 * its component to ARControl, and by default stacks the page's child editors vertically.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.SectionReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal partial class ReportControlPageBase : DesignerActionPage
	{
		protected ReportControlPageBase(ReportControlDesigner designer, string smartPanelContentName)
			: this(designer, true, smartPanelContentName)
		{
		}

		/// <summary>
		/// Passing false creates no layout manager, so a subclass must then place its child editors
		/// itself.
		/// </summary>
		protected ReportControlPageBase(ReportControlDesigner designer, bool useStackLayoutManager, string smartPanelContentName = "")
			: base(designer.Component.Site, smartPanelContentName)
		{
			this.designer = designer;
			// Becomes null when the designer's component is not an ARControl.
			_arControl = designer.Component as ARControl;

			if (useStackLayoutManager)
			{
				StackLayoutManager stackLayoutManager = new StackLayoutManager(this, ServiceProvider);
				stackLayoutManager.Direction = StackLayoutDirection.Vertical;
				// Registered so the layout manager is disposed together with the page.
				ComponentsToDispose.Add(stackLayoutManager);
			}
		}

		protected ARControl ARControl
		{
			get
			{
				return _arControl;
			}
		}

		protected SectionReportComponentDesigner Designer
		{
			get
			{
				return designer;
			}
		}
	}
}
