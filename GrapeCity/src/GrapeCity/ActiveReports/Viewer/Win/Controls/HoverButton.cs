/*
 * A flat button that switches between active and inactive when clicked and recolours itself for
 * the active, inactive and hover states. The Active setter is where _isActive changes, the colours
 * update and ActiveChanged is raised. The mouse enter and leave handlers swap the FlatAppearance
 * hover colours to match the current state. IsTextShown hides the caption and brings it back,
 * using the last non-empty Text, which the Text override keeps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	public class HoverButton : Button, IColorScheme
	{
		private string _cachedText;

		public bool IsTextShown
		{
			// Reports true for any non-empty Text, including text set directly. Setting it to true
			// restores the last non-empty Text that was cached.
			get { return !String.IsNullOrEmpty(Text); }
			set
			{
				Text = value ? _cachedText : String.Empty;
			}
		}

		public event EventHandler ActiveChanged;

		private bool _isActive;

		public virtual bool Active
		{
			get { return _isActive; }
			set
			{
				// The guard means ActiveChanged is raised only on a real change, not on a repeated
				// assignment.
				if (_isActive == value)
				{
					return;
				}

				_isActive = value;
				BackColor = value ? ActiveColor : NonActiveColor;
				ForeColor = value ? ActiveFontColor : NonActiveFontColor;
				ActiveChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		[DisplayName("Active color")]
		[Description("Back color when button is active.")]
		public Color ActiveColor { get; set; }

		[DisplayName("Non Active color")]
		[Description("Back color when button is not active.")]
		public Color NonActiveColor { get; set; }

		[DisplayName("Active font color")]
		[Description("Font color when button is active.")]
		public Color ActiveFontColor { get; set; }

		[DisplayName("Non Active font color")]
		[Description("Font color when button is not active.")]
		public Color NonActiveFontColor { get; set; }

		[DisplayName("Hover color")]
		[Description("Back color when button is hover.")]
		public Color HoverColor { get; set; }

		[DisplayName("Hover font color")]
		[Description("Font color when button is hover.")]
		public Color HoverFontColor { get; set; }

		public HoverButton()
			: base()
		{
			SetStyle(ControlStyles.Selectable, false);
			FlatAppearance.BorderSize = 0;
			FlatStyle = FlatStyle.Flat;

			MouseEnter += new EventHandler(MouseEnterBtn);
			MouseLeave += new EventHandler(MouseLeaveBtn);
			MouseClick += new MouseEventHandler(MouseClickBtn);

			_isActive = false;
			blockClick = false;
			// Only HoverColor gets a starting value, copied from the current MouseOverBackColor.
			// The other colour properties stay at their default until they are assigned.
			HoverColor = FlatAppearance.MouseOverBackColor;
		}

		/// <summary>
		/// When true, mouse clicks leave Active unchanged; setting Active in code still works.
		/// </summary>
		public bool blockClick;

		private void MouseEnterBtn(object sender, EventArgs e)
		{
			if (!_isActive)
			{
				FlatAppearance.MouseOverBackColor = HoverColor;
				FlatAppearance.MouseDownBackColor = HoverColor;
			}
			else
			{
				FlatAppearance.MouseOverBackColor = ActiveColor;
				FlatAppearance.MouseDownBackColor = ActiveColor;
			}
			// Color.Empty means no hover font colour was set, so the current ForeColor is kept.
			if (HoverFontColor != Color.Empty)
			{
				ForeColor = HoverFontColor;
			}
		}

		private void MouseLeaveBtn(object sender, EventArgs e)
		{
			if (!_isActive)
			{
				Deactivate();
			}
			else
			{
				// An active button keeps its back colour and only restores the font colour that
				// hovering may have replaced.
				ForeColor = ActiveFontColor;
			}
		}

		private void MouseClickBtn(object sender, EventArgs e)
		{
			if (blockClick)
			{
				return;
			}
			// The toggle goes through the property so ActiveChanged fires. Activate then also sets
			// the FlatAppearance colours, so hovering over an active button keeps the active
			// colour.
			Active = !Active;
			if (_isActive)
			{
				Activate();
			}
		}

		private void Activate()
		{
			BackColor = ActiveColor;
			ForeColor = ActiveFontColor;
			FlatAppearance.MouseOverBackColor = ActiveColor;
			FlatAppearance.MouseDownBackColor = ActiveColor;
		}

		private void Deactivate()
		{
			BackColor = NonActiveColor;
			ForeColor = NonActiveFontColor;
			FlatAppearance.MouseOverBackColor = NonActiveColor;
			FlatAppearance.MouseDownBackColor = NonActiveColor;
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				// Empty or null values are not cached, so hiding the text through IsTextShown does
				// not lose the caption.
				if (!String.IsNullOrEmpty(value))
				{
					_cachedText = value;
				}
			}
		}

		/// <summary>
		/// One colour becomes both the inactive background and the active font colour. Only the one
		/// that is visible in the current state is applied right away.
		/// </summary>
		public void SetColor(Color color)
		{
			NonActiveColor = color;
			ActiveFontColor = color;

			if (!_isActive)
			{
				BackColor = color;
			}
			else
			{
				ForeColor = color;
			}
		}
	}
}
