/*
 * Holds a button's checked, pressed and hover colors, plus border colors for pressed and hover.
 * While the flat look is on, the colors are fixed to defaults blended from the system Highlight
 * and Window colors, and every setter is ignored. Turning the flat look off unlocks the setters
 * but keeps the current values.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Drawing;

	internal sealed class ButtonColorScheme
	{
		private Color _checked;
		private Color _pressed;
		private Color _pressedBorder;
		private Color _hover;
		private Color _hoverBorder;
		private bool _isFlatLook = true;
		internal ButtonColorScheme()
		{
			InitilizeDefault();
		}

		/// <summary>
		/// Blends Highlight over Window with weights out of 255. Pressed uses 128, which is about
		/// half highlight. Hover uses 76, about 30%, and checked uses 55, about 22%.
		/// </summary>
		private void InitilizeDefault()
		{
			_pressed = ButtonPainter.CalculateColor( SystemColors.Highlight, SystemColors.Window, 128 );
			_pressedBorder = SystemColors.Highlight;
			_hover = ButtonPainter.CalculateColor( SystemColors.Highlight, SystemColors.Window, 76 );
			_hoverBorder = SystemColors.Highlight;
			_checked = ButtonPainter.CalculateColor( SystemColors.Highlight, SystemColors.Window, 55 );
		}
		internal bool FlatLook
		{
			get
			{
				return _isFlatLook;
			}
			set
			{
				// Only a change to true resets the defaults, which discards any custom colors. A
				// change to false leaves the colors as they are.
				if ( _isFlatLook != value )
				{
					_isFlatLook = value;
					if ( _isFlatLook )
					{
						InitilizeDefault();
					}
				}
			}
		}
		internal Color Pressed
		{
			get
			{
				return _pressed;
			}
			set
			{
				if ( _isFlatLook )
					return;
				if ( _pressed != value )
				{
					_pressed = value;
				}
			}
		}
		internal Color Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				if ( _isFlatLook )
					return;
				if ( _checked != value )
				{
					_checked = value;
				}
			}
		}

		internal Color PressedBorder
		{
			get
			{
				return _pressedBorder;
			}
			set
			{
				if ( _isFlatLook )
					return;
				if ( _pressedBorder != value )
				{
					_pressedBorder = value;
				}
			}
		}

		internal Color Hover
		{
			get
			{
				return _hover;
			}
			set
			{
				if ( _isFlatLook )
					return;
				if ( _hover != value )
				{
					_hover = value;
				}
			}
		}

		internal Color HoverBorder
		{
			get
			{
				return _hoverBorder;
			}
			set
			{
				if ( _isFlatLook )
					return;
				if ( _hoverBorder != value )
				{
					_hoverBorder = value;
				}
			}
		}
	}
}
