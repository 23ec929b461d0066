/*
 * Smart panel page that fills itself with a single docked VisibilityEditor bound to the banded
 * list's visibility settings.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel;

internal sealed class BandedListVisibilityPage : BandedListPageBase
{
	VisibilityEditor _visibilityEditor;

	public BandedListVisibilityPage(BandedListDesigner designer)
	: base(designer, "Visibility_Panel")
	{
		InitializeComponent();
	}

	/// <summary>
	/// Layout is suspended while the controls are cleared and the editor is docked and added, so
	/// the page is not laid out midway.
	/// </summary>
	private void InitializeComponent()
	{
		_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
		using (new SuspendLayoutTransaction(this, true))
		{
			Controls.Clear();
			_visibilityEditor.Dock = DockStyle.Fill;
			Controls.Add(_visibilityEditor);
		}
	}

	public override Guid UserContext => SmartPanelContexts.BandedListSPVisibilityContext;
}
