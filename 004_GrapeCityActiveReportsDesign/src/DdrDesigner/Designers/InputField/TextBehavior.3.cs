/*
 * Handles mouse and keyboard input on text input field glyphs, switching between field selection
 * and in-place text editing. A key that is neither a passthrough key nor a Ctrl combination,
 * pressed while the editor is neither active nor focused, hides the field selector and activates
 * the editor. Keys other than Enter and F2 are then re-sent to it. A double click with a button
 * other than right, made inside the glyph while the designer is focused and selected, does the
 * same with the mouse. Dragging or resizing first moves focus from an active, focused editor back
 * to the designer. Dispose releases the tooltip form once.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal partial class TextBehavior : FieldSelectorBehavior, IDisposable
	{
		public TextBehavior(ReportItemDesigner designer)
			: base(designer)
		{
			// With no designer or no component, the method returns and _designer stays null.
			if (designer?.Component == null)
				return;
			_designer = designer;
		}

		public override Cursor Cursor
		{
			get
			{
				// The default cursor shows only while the editor is both active and focused;
				// otherwise the base cursor is used.
				if (!TextEditor.Active || !TextEditor.Focused)
					return base.Cursor;
				return Cursors.Default;
			}
		}

		private TextEditorController TextEditor
		{
			get
			{
				var textEditorDesigner = _designer as ITextEditorDesigner;
				if (textEditorDesigner == null)
					return (TextEditorController) null;
				return textEditorDesigner.TextEditor;
			}
		}

		public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
		{
			var textGlyph = g as TextGlyph;
			// A left double click inside the field selector bounds, while the selector is shown,
			// goes straight to the base handler and does not start text editing.
			if (textGlyph != null && (textGlyph.FieldSelectorBounds.Contains(mouseLoc) && button == MouseButtons.Left && ((IFieldSelectorDesigner) _designer).ShowFieldSelector))
				return base.OnMouseDoubleClick(g, button, mouseLoc);
			// Right clicks never start editing. Other buttons start it only when the designer is
			// focused and selected and the click falls inside the glyph bounds. The click is then
			// re-sent after the editor is activated.
			if (button != MouseButtons.Right && this._designer.Focused && this._designer.IsComponentSelected)
			{
				if (g.Bounds.Contains(mouseLoc))
				{
					((IFieldSelectorDesigner) _designer).ShowFieldSelector = false;
					TextEditor.ActivateEditor(false);
					DesignerUtilities.ReSendInput(button, mouseLoc);
				}
			}

			return base.OnMouseDoubleClick(g, button, mouseLoc);
		}

		public override void OnKeyDown(Glyph g, KeyEventArgs e)
		{
			// Passthrough keys and Ctrl combinations go to the base handler. Modifiers must equal
			// Control exactly, so Ctrl+C matches but Ctrl+Shift+C does not.
			if (PassthroughKeys.Contains(e.KeyCode) || e.Modifiers == Keys.Control)
			{
				base.OnKeyDown(g, e);
				return;
			}

			// If the editor is already active or focused, the method returns without marking the
			// event handled.
			if (TextEditor.Active || TextEditor.Focused)
				return;
			((IFieldSelectorDesigner) _designer).ShowFieldSelector = false;
			TextEditor.ActivateEditor(true);
			// Enter and F2 only open the editor; any other key is re-sent so it reaches the
			// editor. Handled then stops further processing of the original event.
			if (Keys.Enter != e.KeyCode && Keys.F2 != e.KeyCode)
				DesignerUtilities.ReSendInput(e);
			e.Handled = true;
		}
		
		internal override void OnBeginDrag(Glyph g, EventArgs e)
		{
			this.GrabFocus();
			base.OnBeginDrag(g, e);
		}

		internal override void OnMouseSizeCapture(Glyph g, MouseSizeCapture mouseManager)
		{
			this.GrabFocus();
			base.OnMouseSizeCapture(g, mouseManager);
		}

		private void GrabFocus()
		{
			// This acts only when the editor is active and focused. Focusing the designer and
			// updating the behavior service takes focus from the editor before the drag or resize
			// continues.
			if (!this.TextEditor.Active || !this.TextEditor.Focused)
				return;
			this._designer.Focus();
			this._designer.BehaviorService.Update();
		}

		#region Dispose

		public void Dispose()
		{
			// Repeated calls return early, so the tooltip form is disposed and cleared at most
			// once.
			if (_disposed)
				return;
			if (_tooltipForm != null)
			{
				_tooltipForm.Dispose();
				_tooltipForm = null;
			}
			_disposed = true;
		}

		#endregion
	}
}
