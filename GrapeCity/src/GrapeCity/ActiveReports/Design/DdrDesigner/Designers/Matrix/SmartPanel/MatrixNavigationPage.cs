/*
 * Shows one editor for the matrix's document-map label and bookmark, docked to fill the page, and
 * registers a stack layout manager in ComponentsToDispose.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using ML = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	/// <summary>
	/// Summary description for MatrixNavigation.
	/// </summary>
	internal sealed class MatrixNavigationPage : MatrixPageBase
	{
		private DocumentMapLabelAndBookmarkId _navigationEditor;

		/// <summary>
		/// Builds the page that edits the matrix's document-map label and bookmark.
		/// </summary>
		public MatrixNavigationPage(MatrixDesigner matrixdesigner)
			: base(matrixdesigner, "Navigation_Panel")
		{ 
			InitializeComponent();
		}
		
		/// <summary>
		/// Existing controls are cleared before the editor is added, inside a layout suspension.
		/// </summary>
		private void InitializeComponent()
		{
			_navigationEditor = new DocumentMapLabelAndBookmarkId(ServiceProvider, Matrix);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_navigationEditor.Dock = DockStyle.Fill;
				Controls.Add(_navigationEditor);

				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		public override Guid UserContext
		{
			// The help context is fixed, unlike the group pages, whose context depends on their
			// owner.
			get { return ML.SmartPanelContexts.MatrixSPNavigationContext; }
		}
	}
}
