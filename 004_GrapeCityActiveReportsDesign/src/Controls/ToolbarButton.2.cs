using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Toolbar button
	/// </summary>
	internal partial class ToolbarButton : ToolbarItemBase
	{
		/// <summary>
		/// Button win control
		/// </summary>
		private sealed partial class ToolbarButtonControl : Control
		{
			/// <summary>
			/// Button control constructor
			/// </summary>
			/// <param name="button">Button owner item</param>
			public ToolbarButtonControl(ToolbarItemBase button)
			{
				_owner = button;

				// Transparent BackColor is accepted only with SupportsTransparentBackColor;
				// Selectable lets the button take focus.
				SetStyle(ControlStyles.UserPaint |
						 ControlStyles.AllPaintingInWmPaint |
						 ControlStyles.DoubleBuffer |
						 ControlStyles.SupportsTransparentBackColor |
						 ControlStyles.Selectable, true);
				SetStyle(ControlStyles.Opaque, false);

				BackColor = Color.Transparent;
				// set accessibilities
				AccessibleRole = AccessibleRole.PushButton;
			}

			/// <summary>
			/// Raises <see cref="Control.Click"/> event.
			/// </summary>
			/// <param name="e">Event data</param>
			protected override void OnClick(EventArgs e)
			{
				try
				{
					// Moving focus here first lets the previously focused control validate before
					// the command runs.
					if (CausesValidation || _owner.ForceFocus)
					{
						Focus();
					}
				}
				catch (NullReferenceException)
				{
				}

				// If focus could not move, for example because validation was cancelled, the click
				// is dropped.
				if (!Focused && CausesValidation)
				{
					return;
				}

				// Click handlers run before the command, so they run even when the command fails.
				base.OnClick(e);

				// execute command invoke
				try
				{
					_owner.OnClick();
				}
				catch (Exception exc)
				{
					// A failing command is reported as a warning box with its message and is not
					// rethrown.
					MessageBox.Show(this, exc.Message, CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			/// <summary>
			/// Raises the <see cref="Control.GotFocus"/> event.
			/// </summary>
			/// <param name="e">Event data</param>
			protected override void OnGotFocus(EventArgs e)
			{
				// Repaints so the focus cue appears or disappears.
				base.OnGotFocus(e);

				// update
				Invalidate();
			}

			/// <summary>
			/// Raises the <see cref="Control.LostFocus"/> event.
			/// </summary>
			/// <param name="e">Event data</param>
			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);

				// update
				Invalidate();
			}

			/// <summary>
			/// Raises the <see cref="Control.MouseEnter"/> event.
			/// </summary>
			/// <param name="e">Event data</param>
			protected override void OnMouseEnter(EventArgs e)
			{
				// Repaints to show or clear the hot-tracked state.
				base.OnMouseEnter(e);

				// update
				Invalidate();
			}

			/// <summary>
			/// Raises the <see cref="Control.MouseLeave"/> event.
			/// </summary>
			/// <param name="e">Event data</param>
			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);

				// update
				Invalidate();
			}

			/// <summary>
			/// Processes Enter or Space key commands.
			/// </summary>
			/// <param name="msg">Window message</param>
			/// <param name="keyData">Key pressed</param>
			/// <returns><b>true</b> if Enter or Space was pressed, otherwise <b>false</b>.</returns>
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				// Enter and Space go through the same focus and validation checks as a mouse
				// click; returning true stops further key handling.
				if (keyData == Keys.Enter || keyData == Keys.Space)
				{
					OnClick(EventArgs.Empty);
					return true;
				}

				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
	}
}
