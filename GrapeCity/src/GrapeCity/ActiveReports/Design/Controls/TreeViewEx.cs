namespace GrapeCity.ActiveReports.Design.Controls
{
	using System;
	using System.Windows.Forms;
	/// <summary>
	/// Class to show no selection.
	/// </summary>
	internal class TreeViewEx : TreeView
	{
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TreeViewEx()
		{
			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

			// The native mouse selection is cancelled here. OnMouseDown then selects the clicked
			// node in code instead.
			this.BeforeSelect += OnBeforeSelect;
		}

		/// <summary>
		/// Preventing selection by mouse.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">TreeViewCancelEventArgs.</param>
		private void OnBeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// Only mouse-driven selection is blocked. Keyboard and programmatic selection still go
			// through.
			e.Cancel = e.Action == TreeViewAction.ByMouse;
		}

		/// <summary>
		/// Handle the mouse down event.
		/// </summary>
		/// <param name="e">The mouse event args.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			var selectedNode = this.GetNodeAt(e.X, e.Y);
			if (selectedNode != null)
			{
				// Setting SelectedNode in code is not a ByMouse action, so OnBeforeSelect lets it
				// pass.
				if (!selectedNode.IsSelected)
					this.SelectedNode = selectedNode;
			}
		}
	}
}
