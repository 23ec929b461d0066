/*
 * Owner-draws a combo box whose items, image list entries and flat frame are painted with colors
 * from a ControlRendering built in the constructor. OnMeasureItem and OnDrawItem measure and draw
 * items unless a caller has subscribed to MeasureItem or DrawItem, in which case that handler
 * takes over. When Flat is set, focus, hover, resize and paint-message events call Draw, which
 * repaints the frame and drop-down button over the native painting. _lastIsMouseOverButton, set at
 * the end of Draw, lets mouse moves redraw only when hovering over the button changes. GetElements
 * exposes background and text colors to the theme manager.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Resx = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[ToolboxItem(false)]
	public class ComboBoxEx : ComboBox, IColorableControl, ILayoutControl, ILayoutIndentable
	{
		private readonly ControlRendering _controlRendering;
		private readonly ComboBoxInfo _controlInfo;
		private bool _isMouseOver;
		/// <summary>
		/// Null when the resource bitmap could not be loaded; the button is then not drawn.
		/// </summary>
		private readonly Image _buttonBitmap;
		private bool _autoDropDownWidth;
		private bool _flat;
		private bool _useFirstImage;
		private ImageList _imageList;
		/// <summary>
		/// Whether the cursor was over the button as of the last Draw; OnMouseMove compares against
		/// it.
		/// </summary>
		private bool _lastIsMouseOverButton;
		private int _indentions;
		private bool _isDisposed;

		public ComboBoxEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			// Variable owner drawing makes the control call OnMeasureItem and OnDrawItem for each
			// item.
			DrawMode = DrawMode.OwnerDrawVariable;
			FormattingEnabled = true;
			_autoDropDownWidth = true;
			_controlRendering = new ControlRendering(serviceProvider, themeManager);
			_controlInfo = (_controlRendering.ControlInfo(typeof(ComboBoxEx))) as ComboBoxInfo;
			Font = _controlInfo.Font;
			Flat = true;
			// A NullReferenceException while loading or preparing the bitmap leaves _buttonBitmap
			// null instead of failing construction.
			try
			{
				_buttonBitmap = new Bitmap(Resx.ComboDown);
				(_buttonBitmap as Bitmap)?.MakeTransparent();
			}
			catch (NullReferenceException)
			{
				// do nothing
			}
			// Registration happens only when a theme manager is given, and the Disposed handler
			// unregisters the control so the manager stops holding it.
			if (themeManager != null)
			{
				themeManager.AddControl(this);
				Disposed += (a, b) => { themeManager.RemoveControl(this); };
			}
		}

		private MeasureItemEventHandler GetMeasureItemHandler()
		{
			// Reads the private static key that ComboBox uses to store MeasureItem subscribers in
			// the Events list; the returned delegate is null when nobody has subscribed.
			var field = typeof(ComboBox).GetField("EVENT_MEASUREITEM", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetField);
			return (MeasureItemEventHandler)Events[field.GetValue(null)];
		}

		private DrawItemEventHandler GetDrawItemHandler()
		{
			// Same lookup for DrawItem subscribers.
			var field = typeof(ComboBox).GetField("EVENT_DRAWITEM", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetField);
			return (DrawItemEventHandler)Events[field.GetValue(null)];
		}

		public ControlInfo ControlInfo
		{
			get { return _controlInfo; }
		}

		public int Indentions
		{
			get { return _indentions; }
			set { _indentions = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Flat
		{
			get { return _flat; }
			set
			{
				_flat = value;
				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool UseFirstImage
		{
			get { return _useFirstImage; }
			set
			{
				_useFirstImage = value;
				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AutoDropDownWidth
		{
			get { return _autoDropDownWidth; }
			set
			{
				_autoDropDownWidth = value;
				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual ImageList ImageList
		{
			get { return _imageList; }
			set
			{
				_imageList = value;
				Invalidate();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsMouseOverButton
		{
			get
			{
				// Uses the same client bounds and button width as Draw, so hit testing matches the
				// painted button.
				var rect = GetButtonRect(new Rectangle(0, 0, Width - 1, Height - 1), Flat,
					SystemInformation.HorizontalScrollBarArrowWidth - 1);
				return rect.Contains(PointToClient(Cursor.Position));
			}
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			// Items are measured via OnMeasureItem, so a subscribed MeasureItem handler also
			// decides the width. The list is never narrower than the control: with no items, or
			// only short ones, DropDownWidth equals Width.
			if (AutoDropDownWidth)
			{
				using (Graphics gfx = Graphics.FromHwnd(Handle))
				{
					int maxWidth = 0;
					for (int index = 0; index < Items.Count; index++)
					{
						MeasureItemEventArgs args = new MeasureItemEventArgs(gfx, index, ItemHeight);
						OnMeasureItem(args);
						maxWidth = Math.Max(args.ItemWidth, maxWidth);
					}
					DropDownWidth = Math.Max(maxWidth, Width);
				}
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			var handler = GetMeasureItemHandler();
			// Without subscribers the default width is the text width plus a scroll-bar thumb
			// width plus 10 pixels, leaving room for the list's scroll bar. With a subscriber, the
			// handler is called directly instead of through the base method. Index -1 keeps the
			// width the base method set, and an index past the items measures an empty string.
			if (handler == null)
			{
				base.OnMeasureItem(e);
				if(e.Index != -1)
				{
					var gdi = e.Graphics;
					string text = (e.Index < Items.Count) ? (Items[e.Index].ToString()) : (string.Empty);
					e.ItemWidth = (int)gdi.MeasureString(text, Font).Width + SystemInformation.HorizontalScrollBarThumbWidth + 10;
				}
			}
			else
				handler(this, e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			var handler = GetDrawItemHandler();
			if (handler == null)
			{
				var graphics = e.Graphics;
				var rect = e.Bounds;
				// The selection frame includes its right edge, so one pixel less keeps it inside
				// the item.
				if ((e.State & DrawItemState.Selected) > 0)
				{
					rect.Width--;
				}
				DrawItemState state = e.State;
				// With UseFirstImage every item shows image 0; otherwise the item index picks the
				// image.
				int imageIndex = UseFirstImage ? 0 : e.Index;
				string text = Text;
				// Index -1 is the edit portion, which shows the control's Text.
				if (e.Index != -1)
				{
					text = GetItemText(Items[e.Index]);
				}
				// BackColor goes in as the fill and ForeColor as the text color, with no
				// horizontal padding.
				DrawComboBoxItem(graphics, rect, state, text, ImageList, imageIndex, Font, BackColor, ForeColor, 0, RightToLeft);
			}
			else
				handler(this, e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Only the flat style is repainted by these event handlers; the non-flat frame is left
			// to native painting.
			if (Flat)
			{
				Draw();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (Flat)
			{
				Draw();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			_isMouseOver = true;
			if (Flat)
			{
				Draw();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_isMouseOver = false;
			if (Flat)
			{
				Draw();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Redraws only when the cursor crosses the button edge, not on every move.
			if (_lastIsMouseOverButton != IsMouseOverButton)
			{
				if (Flat)
				{
					Draw();
				}
			}
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// For message 0x0f the default window procedure paints first, and the flat frame is
			// then drawn on top of its result.
			if (m.Msg == 0x0f)
			{
				base.DefWndProc(ref m);
				if (Flat)
				{
					Draw();
				}
			}
			else
				base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The ImageList is disposed with the control, so an image list assigned to it is
				// owned by the control from then on.
				if (_buttonBitmap != null)
					_buttonBitmap.Dispose();
				if (_imageList != null)
					_imageList.Dispose();
				// Makes any later Draw call return without drawing.
				_isDisposed = true;
			}
			base.Dispose(disposing);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			// Redraws after a size or position change, since the button and border depend on the
			// bounds.
			if (Flat)
			{
				Draw();
			}
		}

		private void DrawComboBox(Graphics graphics, Rectangle bounds, string text, Font font, Color foreColor, Color backColor, bool enabled, bool isMouseOver, bool isMouseOverButton, bool isDroppedDown, bool focused, bool isReadOnly, ComboBoxStyle dropDownStyle, Image buttonImage, bool flat)
		{
			// Read-only mode fills the whole bounds first; Draw passes false and a null text, so
			// from there only the border and button are painted.
			if (isReadOnly)
			{
				using (SolidBrush brush = new SolidBrush(backColor))
					graphics.FillRectangle(brush, bounds);
			}
			DrawBorder(graphics, bounds, isMouseOver || focused, flat);
			// The Simple style has no button, and a missing bitmap skips it as well.
			if (buttonImage != null && dropDownStyle != ComboBoxStyle.Simple)
			{
				var buttonBounds = GetButtonRect(bounds, flat, SystemInformation.HorizontalScrollBarArrowWidth - 1);
				_controlRendering.DrawButton(graphics, buttonBounds, buttonImage, isDroppedDown, focused || isMouseOver, isMouseOverButton, enabled, flat, _controlRendering.Colors);
			}
			if (text != null)
			{
				using (StringFormat format = new StringFormat())
				using (SolidBrush textBrush = new SolidBrush(foreColor))
				{
					format.FormatFlags = StringFormatFlags.NoWrap;
					format.LineAlignment = StringAlignment.Center;
					graphics.DrawString(text, font, textBrush, bounds, format);
				}
			}
		}


		private void Draw()
		{
			// Painting needs a live window handle; before creation or after disposal nothing is
			// drawn.
			if (_isDisposed || !IsHandleCreated)
			{
				return;
			}
			using (Graphics graphics = Graphics.FromHwnd(Handle))
			{
				// One pixel less in each direction because rectangle outlines include their right
				// and bottom edges.
				Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
				// Covers the native 3D border, Border3DSize thick, along the top, bottom, left and
				// right of the area left of the button. It uses the background color, or the
				// control background when disabled, so only the flat border shows.
				if (_flat)
				{
					Color backColor = BackColor;
					if (!Enabled)
					{
						backColor = _controlRendering.Colors.ControlBackground;
					}
					int width2 = SystemInformation.Border3DSize.Width;
					int height2 = SystemInformation.Border3DSize.Height;
					Rectangle maskBounds = bounds;
					if (DropDownStyle != ComboBoxStyle.Simple)
					{
						maskBounds.Width -= SystemInformation.HorizontalScrollBarArrowWidth;
					}
					using (SolidBrush brushBack = new SolidBrush(backColor))
					{
						graphics.FillRectangle(brushBack, 0, 0, maskBounds.Width, height2);
						graphics.FillRectangle(brushBack, 0, maskBounds.Bottom - height2, maskBounds.Width, height2);
						graphics.FillRectangle(brushBack, 0, 0, width2, maskBounds.Height - height2);
						graphics.FillRectangle(brushBack, maskBounds.Right - height2, 0, maskBounds.Width, maskBounds.Height - height2);
					}
				}
				DrawComboBox(graphics, bounds, null, Font, ForeColor, BackColor, Enabled, _isMouseOver, IsMouseOverButton, DroppedDown, Focused, false, DropDownStyle, _buttonBitmap, _flat);
				// Recorded so OnMouseMove can detect the next change.
				_lastIsMouseOverButton = IsMouseOverButton;
			}
		}

		private void DrawComboBoxItem(Graphics graphics, Rectangle bounds, DrawItemState state, string text, ImageList imgList, int imageIndex,
		Font font, Color enabledColor, Color disabledColor, int hPadding, RightToLeft rtl)
		{
			int imgX = 0;

			// Focus takes precedence over Selected; both fill with the themed brush and outline
			// the item, with the bottom edge pulled in one pixel to stay inside the bounds.
			if ((state & DrawItemState.Focus) != 0)
			{
				graphics.FillRectangle(_controlRendering.Brushes.Focused, bounds);
				graphics.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else if ((state & DrawItemState.Selected) != 0)
			{
				graphics.FillRectangle(_controlRendering.Brushes.Selected, bounds);
				graphics.DrawRectangle(_controlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else
				using (SolidBrush brush = new SolidBrush(Enabled ? enabledColor : _controlRendering.Colors.ControlBackground))
				{
					graphics.FillRectangle(brush, bounds);
				}

			// The image is drawn only when the index is within the list; index -1 or a short list
			// skips it. Example: with 16-pixel-wide images and no padding, imgX is 18, so text
			// starts 18 pixels right of the item's left edge and its width shrinks by 18.
			if (imgList != null && imageIndex >= 0 && imageIndex < imgList.Images.Count)
			{
				Rectangle imgRect = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - imgList.ImageSize.Height) / 2, imgList.ImageSize.Width, imgList.ImageSize.Height);
				imgList.Draw(graphics, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, imageIndex);
				imgX = imgList.ImageSize.Width + 2;
			}
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.FormatFlags = StringFormatFlags.NoWrap;
				format.Trimming = StringTrimming.EllipsisCharacter;
				// Right-to-left controls draw text from the right; text that does not fit stays on
				// one line and is cut with an ellipsis.
				if (rtl == RightToLeft.Yes)
				{
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				bounds.X += imgX + hPadding;
				bounds.Width -= imgX + hPadding;
				if (text != null)
					using (SolidBrush brush = new SolidBrush(disabledColor))
					{
						graphics.DrawString(text, font, brush, bounds, format);
					}
			}
		}

		private void DrawBorder(Graphics graphics, Rectangle rect, bool isActivated, bool flat)
		{
			// Flat borders are one-pixel outlines, highlighted while hovered or focused.
			if (flat)
			{
				Color edgeColor = _controlRendering.Colors.ControlDark;
				if (isActivated)
				{
					edgeColor = _controlRendering.Colors.SelectedText;
				}
				using (Pen borderPen = new Pen(edgeColor))
				{
					graphics.DrawRectangle(borderPen, rect.X, rect.Y, rect.Width, rect.Height);
				}
			}
			else
			{
				// The 3D border treats the rectangle as exclusive, so it is grown back by the
				// pixel callers removed.
				rect.Width++;
				rect.Height++;
				ControlPaint.DrawBorder3D(graphics, rect, Border3DStyle.Sunken);
			}
		}

		private static Rectangle GetButtonRect(Rectangle bounds, bool flat, int buttonWidth)
		{
			var border = SystemInformation.Border3DSize.Width;
			var border2 = SystemInformation.Border3DSize.Height;
			// In flat mode the button sits 1 pixel inside the outline instead of the system 3D
			// border. Example: bounds (0,0,120,21), flat, with button width 16 give (103,1,16,19).
			if (flat)
			{
				border = border2 = 1;
			}
			return new Rectangle(bounds.Right - buttonWidth - border, bounds.Top + border2, buttonWidth, bounds.Height - border2 * 2);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			// Background and text each start with the control type matching Enabled.
			var elements = new List<ColorableElement>()
			{
				new ColorableElement
				{
					ControlType = Enabled ? ControlType.BaseEnabled : ControlType.BaseDisabled,
					ElementType = ElementType.Background,
					ApplyColor = a => BackColor = a
				},
				new ColorableElement
				{
					ControlType = Enabled ? ControlType.BaseEnabled : ControlType.BaseDisabled,
					ElementType = ElementType.Text,
					ApplyColor = a => ForeColor = a,
				}
			};
			// Every call subscribes new EnabledChanged handlers that switch the element's control
			// type and ask the theme to reapply its color.
			foreach (var element in elements)
			{
				EnabledChanged += (a, b) =>
				{
					element.ControlType = ((ComboBox)a).Enabled ? ControlType.BaseEnabled : ControlType.BaseDisabled;
					element.ReApplyColor?.Invoke(element);
				};
			}
			return elements;
		}

		/// <summary>
		/// The control has no colorable children.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

		public Action<IColorableControl> ReApplyColors { get; set; }
	}
}
