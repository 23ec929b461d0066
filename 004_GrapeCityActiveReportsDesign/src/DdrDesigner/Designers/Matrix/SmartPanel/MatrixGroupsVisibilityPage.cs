/*
 * Shows and edits the visibility settings of the grouping selected on the owning groups page. The
 * editor starts on a placeholder Visibility object. When the owner raises SelectedGroupingChanged,
 * the editor is reset to the selected grouping's Visibility from its dynamic columns/rows. It is
 * disabled while no grouping is selected. The help context depends on whether the owner is a
 * column or row groups page.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Represents a wizard panel to show grouping Visibility.
	/// </summary>
	internal sealed class MatrixGroupsVisibilityPage : MatrixPageBase
	{
		private ChildPanelHeadingLabel _headingLabel;
		private VisibilityEditor _visibilityEditor;
		/// <summary>
		/// Source of the selected grouping; its SelectedGroupingChanged event triggers UpdateUI.
		/// </summary>
		private MatrixGroupsPageBase _owner;
		
		/// <summary>
		/// Initializes a new instance of <see cref="MatrixGroupsVisibilityPage"/> class.
		/// </summary>
		/// <param name="matrixDesigner">Matrix designer.</param>
		/// <param name="owner">Owner.</param>
		public MatrixGroupsVisibilityPage (MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner) : base (matrixDesigner, "Visibility_Panel")
		{
			_owner = owner;
			InitializeComponent ();
		}

		private void InitializeComponent ()
		{
			_headingLabel = new ChildPanelHeadingLabel (ServiceProvider);
			// The new Visibility is a placeholder so the editor can exist before a grouping is
			// selected.
			_visibilityEditor = new VisibilityEditor (ServiceProvider, new VisibilityWrapper (new Visibility (), Matrix));

			using (new SuspendLayoutTransaction (this))
			{
				Controls.Clear ();
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = Common.Visibility;

				Controls.Add (_headingLabel);
				Controls.Add (_visibilityEditor);
				// The placeholder stays in the editor until the owner raises this event, for
				// example when the owner page becomes active.
				_owner.SelectedGroupingChanged += new EventHandler (OnSelectedGroupingChanged);
			}
		}

		#region Event handers

		private void OnSelectedGroupingChanged (object sender, EventArgs e)
		{
			UpdateUI ();
		}

		#endregion

		private void UpdateUI ()
		{
			bool hasActiveGrouping = _owner.HasActiveGrouping ();
			// Wraps the live Visibility of the selected grouping, so edits go into that grouping
			// rather than a copy made here.
			if (hasActiveGrouping)
				_visibilityEditor.ResetComponent (new VisibilityWrapper (_owner.GetDynamicColumnsRows().Visibility, Matrix));
			// When nothing is selected, the editor is not reset and is only disabled, so the
			// previous grouping's values remain visible.
			_visibilityEditor.Enabled = hasActiveGrouping;
		}

		public override Guid UserContext
		{
			get
			{
				// Any owner that is not a column groups page gets the row visibility context.
				if (_owner is MatrixColumnGroupsListPage)
					return SmartPanelContexts.MatrixColumnGroupsSPVisibilityContext;
				else
					return SmartPanelContexts.MatrixRowGroupsSPVisibilityContext;
			}
		}
	}

}
