/*
 * Mouse and keyboard behavior for text designers that hands input over from the field selector to
 * the in-place editor. A double-click inside a focused, selected item, or a plain key press, hides
 * the field selector, activates the editor and replays the input into it. Dragging and resizing
 * take focus back from an active, focused editor first, the cursor is the default arrow while
 * editing, and Dispose releases the tooltip form once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// The custom behavior associated with a text designer.
	/// </summary>
	internal class TextBehavior : FieldSelectorBehavior, IDisposable
	{
		public TextBehavior(ReportItemDesigner designer) : base(designer)
		{
			// With no designer or no component, _designer stays unassigned.
			if (designer?.Component == null)
			{
				return;
			}
			_designer = designer;
		}

		public override Cursor Cursor
		{
			get
			{
				// While editing, the default arrow is shown instead of the base cursor.
				if (TextEditor.Active && TextEditor.Focused)
				{
					return Cursors.Default;
				}
				return base.Cursor;
			}
		}

		private TextEditorController TextEditor
		{
			get
			{
				return (_designer as ITextEditorDesigner)?.TextEditor;
			}
		}

		public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
		{
			// A left double-click on the field selector while it is shown goes straight to the
			// base; any other non-right double-click inside the glyph of a focused, selected
			// designer opens the editor and replays the click into it.
			if (!((g as TextGlyph)?.FieldSelectorBounds.Contains(mouseLoc) == true && button == MouseButtons.Left && ((IFieldSelectorDesigner)_designer).ShowFieldSelector))
			{
				if (button != MouseButtons.Right && _designer.Focused && _designer.IsComponentSelected)
				{
					if (g.Bounds.Contains(mouseLoc))
					{
						((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
						TextEditor.ActivateEditor(false);
						DesignerHelper.ReSendInput(button, mouseLoc);
					}
				}
			}
			return base.OnMouseDoubleClick(g, button, mouseLoc);
		}

		public override void OnKeyDown(Glyph g, KeyEventArgs e)
		{
			// Passthrough keys and plain Ctrl combinations go to the base handler; Ctrl+Shift
			// combinations do not match and fall through to the editor logic.
			if (PassthroughKeys.Contains(e.KeyCode) || (e.Modifiers == Keys.Control))
			{
				base.OnKeyDown(g, e);
				return;
			}
			// A key press while the editor is already active or focused is ignored here.
			if (TextEditor.Active || TextEditor.Focused)
			{
				return;
			}
			((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
			TextEditor.ActivateEditor(true);
			// Enter and F2 only open the editor; any other key is replayed, so pressing A opens
			// the editor and types A into it.
			if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.F2)
			{
				DesignerHelper.ReSendInput(e);
			}
			e.Handled = true;
		}

		internal override void OnBeginDrag(Glyph g, EventArgs e)
		{
			GrabFocus();
			base.OnBeginDrag(g, e);
		}

		internal override void OnMouseSizeCapture(Glyph g, SizeCaptureArgs positions)
		{
			GrabFocus();
			base.OnMouseSizeCapture(g, positions);
		}

		private void GrabFocus()
		{
			// Focus is taken back only from an active, focused editor, before the base drag or
			// resize logic runs.
			if (!TextEditor.Active || !TextEditor.Focused)
			{
				return;
			}
			_designer.Focus();
			_designer.BehaviorService.Update();
		}

		#region IDisposable
		public void Dispose()
		{
			// Repeated calls return early, so the tooltip form is disposed at most once.
			if (_disposed)
			{
				return;
			}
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
