/*
 * Holds the fill and border colors for pressed, hover and checked toolbox buttons. In flat look,
 * which is the starting mode, every color comes from blending the system highlight color over the
 * window color, and the setters ignore new values. Custom colors take effect only after FlatLook
 * is set to false. Setting it back to true restores the blended defaults.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ButtonColorScheme
	{
		private Color _checked;
		private Color _pressed;
		private Color _pressedBorder;
		private Color _hover;
		private Color _hoverBorder;

		/// <summary>
		/// Starts true, so every setter below does nothing until FlatLook is cleared.
		/// </summary>
		private bool _isFlatLook=true;
		internal ButtonColorScheme()
		{
			InitilizeDefault();
		}

		/// <summary>
		/// The third argument is the highlight's weight out of 255: pressed 128 (about half
		/// highlight), hover 76, checked 55. Pressed is the strongest tint and checked the
		/// faintest; the borders use plain highlight.
		/// </summary>
		private void InitilizeDefault()
		{
			_pressed = ButtonRenderer.CalculateColor(SystemColors.Highlight, SystemColors.Window, 128);
			_pressedBorder = SystemColors.Highlight;
			_hover = ButtonRenderer.CalculateColor(SystemColors.Highlight, SystemColors.Window, 76);
			_hoverBorder = SystemColors.Highlight;
			_checked = ButtonRenderer.CalculateColor(SystemColors.Highlight, SystemColors.Window, 55);		
		}

		internal bool FlatLook
		{
			get{  return _isFlatLook;}
			// Only turning flat look on reapplies the defaults and discards custom colors; turning
			// it off keeps the current colors until they are set.
			set{
				if( _isFlatLook != value)
				{
					_isFlatLook = value;
					if( _isFlatLook )
						InitilizeDefault();
				}
			}
		}

		internal Color Pressed
		{
			get{ return _pressed; }
			set{
				// The same guard is in every setter: a value assigned while FlatLook is true is
				// dropped silently.
				if( _isFlatLook )
					return;
				if( _pressed != value)
				{
					_pressed = value;					
				}
			}
		}
		internal Color Checked
		{
			get{ return _checked; }
			set{
				if( _isFlatLook )
					return;
				if( _checked != value)
				{
					_checked = value;					
				}
			}
		}
		internal Color PressedBorder
		{
			get{ return _pressedBorder; }
			set{
				if( _isFlatLook )
					return;
				if( _pressedBorder != value)
				{
					_pressedBorder = value;					
				}
			}
		}

		internal Color Hover
		{
			get{ return _hover; }
			set{
				if( _isFlatLook )
					return;
				if( _hover != value)
				{
					_hover = value;					
				}
			}
		}

		internal Color HoverBorder
		{
			get{ return _hoverBorder; }
			set{
				if( _isFlatLook )
					return;
				if( _hoverBorder != value)
				{
					_hoverBorder = value;					
				}
			}
		}
	}
}
