/*
 * Shows a visibility editor under a heading and rebinds it whenever the owning groups page reports
 * a selection change. The editor starts on a fresh Visibility object. After that, each change
 * wraps the selected grouping's own Visibility, so edits land on that grouping, or disables the
 * editor when nothing is selected.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// MatrixGroups page, contains common controls for editing aspects of a
	/// specific grouping.
	/// </summary>
	internal sealed class MatrixGroupsVisibilityPage : MatrixPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private VisibilityEditor _visibilityEditor;
		private MatrixGroupsPageBase _owner;

		/// <summary>
		/// Constructor
		/// </summary>
		public MatrixGroupsVisibilityPage(MatrixDesigner matrixdesigner, MatrixGroupsPageBase owner)
			: base(matrixdesigner, "Visibility_Panel")
		{
			_owner = owner;
			InitializeComponent();
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(new Visibility(), Matrix));
		   

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Visibility;
				Controls.Add(_headingLabel);

				Controls.Add(_visibilityEditor);
				_owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		/// <summary>
		/// SelectedGroupingChanged
		/// </summary>
		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// UpdateUI
		/// </summary>
		private void UpdateUI()
		{
			// The rebind is guarded because GetDynamicColumnsRows dereferences the selected
			// grouping, which is null when HasActiveGrouping is false.
			bool enabled = _owner.HasActiveGrouping();

			// Enable control if needed
			if (enabled)
				_visibilityEditor.ResetComponent(new VisibilityWrapper(_owner.GetDynamicColumnsRows().Visibility, Matrix));
			// When disabled, the editor keeps whatever wrapper it last held, shown greyed out.
			_visibilityEditor.Enabled = enabled;
		}

		public override Guid UserContext
		{
			get
			{
				// A column list page owner selects the column visibility context, and any other
				// owner selects the row one.
				if (_owner is MatrixColumnGroupsListPage)
					return SmartPanelContexts.MatrixColumnGroupsSPVisibilityContext;
				else
					return SmartPanelContexts.MatrixRowGroupsSPVisibilityContext;
			}
		}
	}
}
