/*
 * An owner-drawn list box with variable row heights. Items that are ListItemEx measure and draw
 * themselves; any other item is drawn as the text of its DisplayMember property, or of the item
 * itself. The row under the mouse is kept in _lastHoverItemIndex: mouse moves and mouse leave
 * invalidate only the old and new hovered rows, and drawing uses that index for a hover highlight.
 * On resize every row is measured again and its height is sent to the native list box. Theme
 * colors arrive through the colorable-element members, and the control registers with a theme
 * manager when one is given.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	[System.CLSCompliant(false)]
    public class ListBoxEx : ListBox, IColorableControl
	{
		#region Fields

		private readonly ListBoxInfo _controlInfo;
		private Font _subtitleFont;

		#region Fields

		/// <summary>
		/// ItemHeight as read in the constructor before owner-draw mode is set.
		/// </summary>
		private readonly int _defaultItemHeight;

		// Spacing between items (rows here) in pixels.
		private const int VSpacePixels = 2;

		/// <summary>
		/// Win32 list box messages that get and set the height of one row; wParam carries the row
		/// index.
		/// </summary>
		private const int LB_SETITEMHEIGHT = 0x1A0;
		private const int LB_GETITEMHEIGHT = 0x1A1;

		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		protected static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Index of the row under the mouse, or -1 when there is none.
		/// </summary>
		private int _lastHoverItemIndex = -1;

		#endregion
		#endregion
		public ListBoxEx(System.IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			ControlRendering = new ControlRendering(serviceProvider, themeManager);
			_controlInfo = ControlRendering.ControlInfo(typeof(ListBoxEx)) as ListBoxInfo;
			Height = _controlInfo.Height;
			Font = _controlInfo.Font;

			// The subtitle font is 3 points smaller, so 9pt gives 6pt; fonts of 3pt or less get no
			// subtitle font, which keeps the size positive.
			if (Font != null && Font.Size > 3)
				SubtitleFont = new Font(Font.FontFamily, Font.Size - 3, Font.Style);

			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Read before DrawMode is switched, because the DrawMode setter resets ItemHeight.
			_defaultItemHeight = this.ItemHeight;
			this.DrawMode = DrawMode.OwnerDrawVariable;
            
			// Registered with the theme manager and removed again on dispose.
			if (themeManager != null)
			{
				themeManager.AddControl(this);
				Disposed += (sender, args) => themeManager.RemoveControl(this);
			}
		}


        public ControlInfo ControlInfo => _controlInfo;

        public override DrawMode DrawMode
		{
			get => base.DrawMode;
			set
			{
				// Only an actual change of mode resets ItemHeight.
				if (value != DrawMode)
				{
					base.DrawMode = value;
					SetItemSize();
				}
			}
		}

		public StringTrimming? StringTrimming
        {
            get;
            set;
        }

        private void SetItemSize()
		{
			// Measured on a screen Graphics in pixels: ItemHeight is 4 plus the font's line
			// height, truncated, so a line height of 15.6 gives 19.
			using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				ItemHeight = (int)(4 + Font.GetHeight(graphics));
			}
		}

		internal ControlRendering ControlRendering { get; }

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);

			// Ignores draw calls for indexes outside the current items, such as -1 when the list
			// is empty.
			if (e.Index < 0 || e.Index >= Items.Count) return;

			var listItem = Items[e.Index] as ListItemEx;
			if (listItem != null)
			{
				// The hovered row gets HotLight added to its state so the item can draw its hover
				// look.
				if (e.Index == _lastHoverItemIndex)
				{
					DrawItemEventArgs eNew = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State | DrawItemState.HotLight, e.ForeColor, e.BackColor);
					listItem.OnDrawItem(this, eNew);
				}
				else
				{
					listItem.OnDrawItem(this, e);
				}
				return;
			}

			// One pixel narrower so the outline's right edge stays inside the row.
			var r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);

			DrawItemRectangle(e.State, e.Index, e.Graphics, r);

			object value = Items[e.Index];

			// DisplayMember is looked up first through component property descriptors, then as a
			// public property by reflection; if neither finds it, the item itself is shown.
			if (!string.IsNullOrEmpty(DisplayMember))
			{
				PropertyDescriptorCollection props;
				if (value is ICustomTypeDescriptor)
					props = ((ICustomTypeDescriptor)value).GetProperties();
				else
					props = TypeDescriptor.GetProperties(value.GetType());

				PropertyDescriptor prop = props.Find(DisplayMember, false);
				if (prop != null)
				{
					value = prop.GetValue(value);
				}
				else
				{
					PropertyInfo pi = value.GetType().GetProperty(DisplayMember);
					value = pi == null ? value : pi.GetValue(value, null);
				}
			}

			// A null StringTrimming falls back to the enum default, None.
			using (var sf = new StringFormat() { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming ?? default})
			using (var b = new SolidBrush(ForeColor))
			{
				// A null value is shown as "(null)".
				string itemStr = value == null ? "(null)" : value.ToString();

				ControlRendering.DrawString(e.Graphics, itemStr, Font, b, r, sf);
			}
		}

		protected void DrawItemRectangle(DrawItemState state, int itemIndex, Graphics graphics, Rectangle bounds)
		{
			// Focus takes precedence over selection and hover; both highlighted states draw the
			// outline one pixel shorter so its bottom edge stays within the row.
			if ((state & DrawItemState.Focus) != 0)
			{
				graphics.FillRectangle(ControlRendering.Brushes.Focused, bounds);
                graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else if ((state & DrawItemState.Selected) != 0 || itemIndex == LastHoverItemIndex)
			{
				graphics.FillRectangle(ControlRendering.Brushes.Selected, bounds);
                graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else
			{
				using (SolidBrush sb = new SolidBrush(BackColor))
					graphics.FillRectangle(sb, bounds);
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);

			// After a resize every row is measured again.
			ForceMeasureItems();
		}

		protected void ForceMeasureItems()
		{
			// For each row, the measured height is sent to the native list box only when it
			// differs from the height that row already has, so unchanged rows cause no message.
			if (Items.Count == 0)
				return;

			using (Graphics graphics = CreateGraphics())
			{
				for (int index = 0; index < Items.Count; index++)
				{
					var args = new MeasureItemEventArgs(graphics, index);
					OnMeasureItem(args);

					if ((int)SendMessage(Handle, LB_GETITEMHEIGHT, new IntPtr(index), IntPtr.Zero) != args.ItemHeight)
						SendMessage(Handle, LB_SETITEMHEIGHT, new IntPtr(index), new IntPtr(args.ItemHeight));
				}
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			try
			{
				// if the handle isn't created do nothing
				// this is the case where the OnCreation method is called and attempts to insert an item.
				if (!IsHandleCreated)
					return;

				// Call OnMeasureItem
				if (e == null || e.Index < 0 || e.Index >= Items.Count)
					return;

				// ListItemEx rows measure themselves and others use the base measure; any
				// exception thrown while measuring is caught and ignored.
				var listItem = Items[e.Index] as ListItemEx;
				if (listItem != null)
					listItem.OnMeasureItem(this, e);
				else
					base.OnMeasureItem(e);
			}
			catch
			{ }
		}

		public Font SubtitleFont
		{
			get => _subtitleFont;
			set => _subtitleFont = value;
		}

		public void AddItem(ListItemEx item)
		{
			// Adding a ListItemEx switches to variable owner draw so the item's own measure and
			// draw are used.
			DrawMode = DrawMode.OwnerDrawVariable;
			Items.Add(item);
		}

		public void RemoveByItemValue(object value)
		{
			// Removes only the first ListItemEx whose Value matches under ==; nothing happens if
			// none matches.
			ListItemEx listItemEx = Items.OfType<ListItemEx>().FirstOrDefault(lie => lie.Value == value);

			if (listItemEx != null)
				Items.Remove(listItemEx);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Hover tracking is done only in the owner-draw modes, where OnDrawItem uses it.
			if (DrawMode == DrawMode.OwnerDrawVariable
				|| DrawMode == DrawMode.OwnerDrawFixed)
			{
				// It's likely that the user's moving their mouse over the list,
				// so to minimize invalidation calls, we check if it's over a different
				// item than the last recorded item.  If so, we know we need to invalidate
				// the area representing that item.
				// If there was no prior recorded item, we want to avoid looping through
				// items for repetitive invalidation calls to other item areas.
				PerformOptimalInvalidation(new Point(e.X, e.Y));
			}
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);

			// invalidate last hovered item on mouseleave
			if (_lastHoverItemIndex >= 0)
			{
				// Leaving the control clears the hover and repaints the row that had it.
				var rectInvalidate = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(rectInvalidate);
			}
		}

		public void PerformOptimalInvalidation(Point mouseLocation)
		{
			// Scans rows in order for the one under the point. Example: moving from row 2 to row 3
			// invalidates row 2, records 3 and invalidates row 3; staying on row 3 returns at once
			// with no repaint; a point over no row clears the hover and repaints the last hovered
			// row.
			for (int i = 0; i < Items.Count; i++)
			{
				var itemRectangle = GetItemRectangle(i);
				if (itemRectangle.Contains(mouseLocation))
				{
					// Not hovering over another item
					if (i == _lastHoverItemIndex)
						return; //Not a different item, so don't invalidate.

					if (_lastHoverItemIndex >= 0)
					{
						// invalidate
						var rectInvalidate = GetItemRectangle(_lastHoverItemIndex);
						_lastHoverItemIndex = -1;
						Invalidate(rectInvalidate);
					}

					_lastHoverItemIndex = i;
					Invalidate(itemRectangle);
					return;
				}
			}

			if (_lastHoverItemIndex >= 0)
			{
				// invalidate last hovered itemRectangle
				var rectInvalidate = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(rectInvalidate);
			}
		}

		public int LastHoverItemIndex => _lastHoverItemIndex;
		#region IColorableControl Members

		public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
		{
			// Side effect: requesting the elements also removes the border.
			BorderStyle = BorderStyle.None;
			return new[]
			{
				new ColorableElement()
				{
					ControlType = ControlType.Assignment,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = color,
				},
				new ColorableElement()
				{
					ControlType = ControlType.Assignment,
					ElementType = ElementType.Foreground,
					ApplyColor = color => ForeColor = color,
				}
			};
		}

		public System.Collections.Generic.IEnumerable<IColorableControl> GetChildControls()
		{
			// No child controls take colors.
			return Enumerable.Empty<IColorableControl>();
		}

		public System.Action<IColorableControl> ReApplyColors { get; set; }

		#endregion
	}
}
