/*
 * Chooses which editors to stack vertically in a scrolling appearance page, based on the report's
 * kind and design mode. Master-report content gets only the design background and style sheet
 * editors. Other reports also get page layout, and columns unless the report is FPL or its
 * definition designer is in multi-section or dashboard mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ReportAppearancePage : ReportPageBase
	{
		ColumnsEditor _columnsEditor;
		PageLayoutEditor _pageLayoutEditor;
		DesignBackgroundEditor _designBackgroundEditor;
		StyleSheetEditor _styleSheetEditor;

		public ReportAppearancePage(ReportDesigner reportDesigner)
			: base(reportDesigner, false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var controls = new List<Control>();
			if (!ReportDesignHelpers.IsInMasterReport(MasterContentService))
			{
				var reportDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(ReportDesigner.Report);

				if (!ReportDesignHelpers.IsFplReport(ReportDesigner.Report))
				{
					if (reportDesigner?.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection
						&& reportDesigner?.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					{
						_columnsEditor = new ColumnsEditor(ReportDesigner);
						controls.Add(_columnsEditor);
					}
				}

				_pageLayoutEditor = new PageLayoutEditor(ReportDesigner);
				controls.Add(_pageLayoutEditor);
			}

			_designBackgroundEditor = new DesignBackgroundEditor(ReportDesigner);
			controls.Add(_designBackgroundEditor);

			_styleSheetEditor = new StyleSheetEditor(ReportDesigner);
			controls.Add(_styleSheetEditor);

			using (new SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				Controls.Clear();
				Controls.Add(Stack(true, controls.ToArray()));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the columns editor is disposed here, and it is null when it was never
				// created.
				if (_columnsEditor != null) _columnsEditor.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Ties this page to the appearance context of the smart panel.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.ReportPropertiesSPAppearanceContext;
	}
}
