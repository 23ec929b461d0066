/*
 * Toolbar item backed by a real focusable child control, sized 20 by 20 pixels scaled to the
 * current DPI. The nested control paints with a transparent background and repaints on focus and
 * hover changes. It turns Enter and Space into clicks and forwards clicks to the owning item's
 * OnClick, showing any exception from it in a warning message box instead of letting it propagate.
 * Name and Enabled are mirrored onto the inner control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarButton : ToolbarItemBase
	{
		private readonly ToolbarButtonControl _buttonControl;

		private readonly IControlRendering _controlRendering;

		public ToolbarButton(IServiceProvider serviceProvider)
		{
			_buttonControl = new ToolbarButtonControl(this);
			_controlRendering = new ControlRendering(serviceProvider, null);
			Bounds = new Rectangle(0, 0, _controlRendering.ScaleToCurrentDpiX(20), _controlRendering.ScaleToCurrentDpiY(20));
		}

		public string Name
		{
			get { return _buttonControl.Name; }

			set { _buttonControl.Name = value; }
		}

		protected override void OnEnabledChanged(bool enabled)
		{
			_buttonControl.Enabled = enabled;
		}

		internal override Control Control
		{
			get { return _buttonControl; }
		}

		private sealed class ToolbarButtonControl : Control
		{
			private readonly ToolbarItemBase _owner;

			public ToolbarButtonControl(ToolbarItemBase owner)
				: base()
			{
				_owner = owner;
				this.SetStyle(ControlStyles.AllPaintingInWmPaint |
					ControlStyles.DoubleBuffer |
					ControlStyles.SupportsTransparentBackColor |
					ControlStyles.Selectable |
					ControlStyles.UserPaint, true);
				this.SetStyle(ControlStyles.Opaque, false);
				this.BackColor = Color.Transparent;
				AccessibleRole = AccessibleRole.PushButton;
			}

			/// <summary>
			/// When CausesValidation is set and focus could not be taken, the click is dropped
			/// before any click handling runs.
			/// </summary>
			protected override void OnClick(EventArgs e)
			{
				try
				{
					if (CausesValidation || _owner.ForceFocus)
					{
						Focus();
					}
				}
				catch (NullReferenceException)
				{
				}
				if (!Focused && CausesValidation)
					return;
				base.OnClick(e);
				try
				{
					// Exceptions from the item's click handler are reported to the user rather
					// than propagated.
					_owner.OnClick();
				}
				catch (Exception exc)
				{
					MessageBox.Show(this, exc.Message, CommonResources.WarningCaption, MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
				}
			}

			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus(e);
				// Repaint so the drawing reflects the new focus or hover state.
				Invalidate();
			}

			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);
				Invalidate();
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				base.OnMouseEnter(e);
				Invalidate();
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				Invalidate();
			}

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				// Enter and Space act as a click even without a mouse; returning true marks the
				// key as handled.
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
