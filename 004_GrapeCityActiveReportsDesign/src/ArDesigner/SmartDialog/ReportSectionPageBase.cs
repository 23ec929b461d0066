/*
 * A base smart-panel page for report sections. It keeps the section designer and its component
 * cast to Section. Unless told otherwise, it stacks its children vertically with a
 * StackLayoutManager.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.SectionReportModel;
using IControlDesigner = GrapeCity.ActiveReports.Design.ArDesigner.Designers.IControlDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal partial class ReportSectionPageBase : DesignerActionPage
	{
		/// <summary>
		/// The default keeps the vertical stacking layout switched on.
		/// </summary>
		protected ReportSectionPageBase(ReportSectionDesigner designer)
			: this(designer, true) { }

		/// <summary>
		/// The component's Site serves as the service provider, and the panel key is an empty
		/// string.
		/// </summary>
		protected ReportSectionPageBase(ReportSectionDesigner designer, bool layoutDirection)
			: base(designer.Component.Site, string.Empty)
		{
			_designer = designer;
			// The "as" cast gives null when the designer's component is not a Section, and the
			// Section property then returns null.
			_section = designer.Component as Section;

			if (layoutDirection)
			{
				StackLayoutManager layout = new StackLayoutManager(this, ServiceProvider)
				{
					Direction = StackLayoutDirection.Vertical
				};
				// Registering the layout manager in ComponentsToDispose ties its lifetime to the
				// page.
				ComponentsToDispose.Add(layout);
			}
		}

		protected Section Section
		{
			get { return _section; }
		}

		/// <summary>
		/// The designer is exposed through the wider SectionReportComponentDesigner type.
		/// </summary>
		protected SectionReportComponentDesigner Designer
		{
			get { return _designer; }
		}

	} // ReportSectionPageBase
}
