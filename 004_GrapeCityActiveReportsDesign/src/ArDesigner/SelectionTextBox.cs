/*
 * Adds a SelectionChanged event to a WinForms TextBox. The event is raised after the base handler
 * on each left-button mouse press or drag move, and on every key press, so listeners can re-read
 * the selection.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
	internal sealed class SelectionTextBox : TextBox {
		public event EventHandler SelectionChanged;

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			if (e.Button == MouseButtons.Left) {
				if (SelectionChanged != null) {
					SelectionChanged(this, EventArgs.Empty);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left) {
				if (SelectionChanged != null) {
					SelectionChanged(this, EventArgs.Empty);
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown (e);

			// No key filter is applied: any key, even one that leaves the selection unchanged,
			// raises the event.
			if (SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}

	}
}
