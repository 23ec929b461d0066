using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	// Written for the build: declared nowhere; from its caller (the annotation context menu's Properties item shows the
	// selected annotations' properties in a modal dialog): a property grid over the selection, with a close button.
	internal class AnnotationPropertiesForm : Form
	{
		private readonly PropertyGrid _grid;

		public AnnotationPropertiesForm()
		{
			Text = Properties.Resources.AnnotationContextMenu_Properties;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = MaximizeBox = false;
			Size = new Size(320, 420);
			_grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
			var close = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Controls.Add(_grid);
			Controls.Add(close);
			AcceptButton = CancelButton = close;
		}

		/// <summary>
		/// The annotations whose properties the grid shows and edits.
		/// </summary>
		public void SetSelectedObject(IEnumerable<object> selected)
		{
			_grid.SelectedObjects = selected.ToArray();
		}
	}
}
