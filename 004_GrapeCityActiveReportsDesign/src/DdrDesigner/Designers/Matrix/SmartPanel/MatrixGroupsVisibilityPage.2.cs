/*
 * Child panel that edits the visibility settings of the group selected on the owning row or column
 * group page. It starts with a placeholder Visibility object. It then follows the owner's
 * SelectedGroupingChanged, rebinding the editor to the selected group's visibility, or disabling
 * it when no group is active.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal sealed partial class MatrixGroupsVisibilityPage : MatrixPageBase
	{
		#region Construction
		public MatrixGroupsVisibilityPage(MatrixDesigner designer, MatrixGroupsPageBase owner) : base(designer, "Visibility_Panel")
		{
			_owner = owner;
			InitializeComponent();
		}

		#endregion
		#region Methods

		/// <summary>
		/// The new Visibility object is only a placeholder, so the editor has a component before
		/// the first selection event arrives.
		/// </summary>
		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(new GrapeCity.ActiveReports.PageReportModel.Visibility(), Matrix));

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				// headingLabel
				_headingLabel.Dock = System.Windows.Forms.DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Visibility;
				Controls.Add(_headingLabel);

				// visibilityEditor
				Controls.Add(_visibilityEditor);

				// event wiring
				_owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
			}
		}

		#endregion
		#region Events

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		#endregion
		/// <summary>
		/// ResetComponent runs only when a grouping exists; otherwise the editor keeps its old
		/// binding and is disabled.
		/// </summary>
		private void UpdateUI()
		{
			bool bindUI = _owner.HasActiveGrouping();
			if (bindUI)
				_visibilityEditor.ResetComponent(new VisibilityWrapper(_owner.GetDynamicColumnsRows().Visibility, Matrix)); 
			_visibilityEditor.Enabled = bindUI;
		}
		/// <summary>
		/// Column-group owners get the column visibility context; any other owner falls back to the
		/// row context.
		/// </summary>
		public override Guid UserContext
		{
			get
			{ 				
				if (_owner is MatrixColumnGroupsListPage )
					return SmartPanelContexts.MatrixColumnGroupsSPVisibilityContext; 
				return SmartPanelContexts.MatrixRowGroupsSPVisibilityContext; 
			}
		}
	}

}
