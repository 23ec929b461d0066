/*
 * Provides a flat, non-selectable button that toggles between active and inactive on each click
 * and swaps back and fore colors for the active, inactive and hover states. Clicks flip Active,
 * whose setter applies the state colors and raises ActiveChanged. The mouse enter and leave
 * handlers adjust the flat hover colors and the font color to match the current state.
 * HoverButtonAdapter subscribes to ActiveChanged and passes a value read from the button to
 * OnContentChanged, but only on activation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)] 
	public class HoverButton : Button, IColorScheme
	{
		/// <summary>
		/// Holds the last non-empty text, so IsTextShown can blank the text and later restore it.
		/// </summary>
		private string _cachedText;
		private bool _isActive;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool IsTextShown
		{
			get { return !string.IsNullOrEmpty(Text); }
			set { Text = value ? _cachedText : string.Empty; }
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual bool Active
		{
			get { return _isActive; }
			set
			{
				// Colors are applied and ActiveChanged is raised only on an actual change, so
				// assigning the same value does nothing.
				if (_isActive != value)
				{
					_isActive = value;

					BackColor = value ? ActiveColor : NonActiveColor;
					ForeColor = value ? ActiveFontColor : NonActiveFontColor;
					
					ActiveChanged?.Invoke(this, EventArgs.Empty);
                }
			}
		}

		public event EventHandler ActiveChanged;

		[DisplayName("Active color")]
		[Description("Back color when button is active.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ActiveColor { get; set; }

		[DisplayName("Non Active color")]
		[Description("Back color when button is not active.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color NonActiveColor { get; set; }

		[DisplayName("Active font color")]
		[Description("Font color when button is active.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ActiveFontColor { get; set; }

		[DisplayName("Non Active font color")]
		[Description("Font color when button is not active.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color NonActiveFontColor { get; set; }

		[DisplayName("Hover color")]
		[Description("Back color when button is hover.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color HoverColor { get; set; }

		[DisplayName("Hover font color")]
		[Description("Font color when button is hover.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color HoverFontColor { get; set; }

		/// <summary>
		/// While true, clicks leave Active unchanged; code can still set Active directly.
		/// </summary>
		public bool blockClick;

		public HoverButton()
		{
			SetStyle(ControlStyles.Selectable, false);
			FlatAppearance.BorderSize = 0;
			FlatStyle = FlatStyle.Flat;

			MouseEnter += MouseEnterBtn;
			MouseLeave += MouseLeaveBtn;
			MouseClick += MouseClickBtn;

			_isActive = false;
			blockClick = false;

			// HoverColor starts from the flat appearance's current mouse-over color, so hover
			// looks unchanged until HoverColor is assigned.
			HoverColor = FlatAppearance.MouseOverBackColor;
		}

		private void MouseEnterBtn(object sender, EventArgs e)
		{
			// Mouse-over and mouse-down colors follow the state, so an active button shows
			// ActiveColor rather than the hover color when pointed at or pressed.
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

			// Color.Empty means no hover font color was set, and ForeColor is left as it is.
			if (HoverFontColor != Color.Empty)
				ForeColor = HoverFontColor;
		}

		private void MouseLeaveBtn(object sender, EventArgs e)
		{
			// Leaving restores either the full inactive color set or just the active font color,
			// which entering may have replaced with the hover font color.
			if (!_isActive)
				Deactivate();
			else
				ForeColor = ActiveFontColor;
		}

		private void MouseClickBtn(object sender, EventArgs e)
		{
			if (blockClick)
				return;
			
			// The Active setter already sets the back and fore colors; Activate also makes hover
			// and press show ActiveColor, while after deactivation those are reset on the next
			// mouse leave.
			Active = !Active;
			if (_isActive)
				Activate();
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				if (!string.IsNullOrEmpty(value))
				{
					_cachedText = value;
				}
			}
		}

		/// <summary>
		/// One color serves as both the inactive back color and the active font color, and it is
		/// applied at once to whichever of BackColor or ForeColor the current state shows.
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

	internal sealed class HoverButtonAdapter<T> : Common.Internal.ControlAdapter<T>
	{
		private readonly HoverButton _button;
		private readonly Func<HoverButton, T> _getValue;
		private readonly Action<T> _setValue;

		public HoverButtonAdapter(HoverButton button, Func<HoverButton, T> getValue, Action<T> setValue)
		{
			if (button == null)
				throw new ArgumentNullException("button");

			_getValue = getValue;
			_setValue = setValue;
			_button = button;

			_button.ActiveChanged += OnActived;
		}

		private void OnActived(object sender, EventArgs e)
		{
			// Deactivation raises ActiveChanged too, but only activation reports a value.
			if (_button.Active)
				OnContentChanged(_getValue(_button));
		}

		protected override void SetValueImpl(T value)
		{
			_setValue(value);
		}

		public override void Dispose()
		{
			_button.ActiveChanged -= OnActived;
		}
	}
}
