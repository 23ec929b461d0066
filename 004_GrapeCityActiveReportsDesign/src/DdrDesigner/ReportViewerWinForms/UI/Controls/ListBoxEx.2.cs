/*
 * Implements an owner-drawn list box that sizes rows by font, tracks the item under the mouse and
 * lets ListItemEx items draw and measure themselves. It draws other items itself, as a
 * state-coloured background with text taken through DisplayMember. _lastHoverItemIndex holds the
 * hovered row, or -1 for none. Mouse moves and mouse leave update it and repaint only the affected
 * rows, and drawing reads it to highlight that row. On resize, every item is measured again and
 * its height is pushed to the native list when it differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	public partial class ListBoxEx : ListBox, IColorableControl
	{
		public ListBoxEx(IServiceProvider serviceProvider, IThemeManager? themeManager = null)
		{
			// -1 means no row is hovered.
			_lastHoverItemIndex = -1;
			ControlRendering = new ControlRendering(serviceProvider, themeManager);
			_controlInfo = ControlRendering.ControlInfo(typeof(ListBoxEx)) as ListBoxInfo;
			Height = _controlInfo!.Height;
			Font = _controlInfo!.Font;
			if (Font != null && Font.Size > 3f)
			{
				// The subtitle font is created only when it would still be larger than zero
				// points: 3 points smaller, so a 9pt font gives 6pt.
				SubtitleFont = new Font(Font.FontFamily, Font.Size - 3f, Font.Style);
			}

			SetStyle(ControlStyles.ResizeRedraw, value: true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
			SetStyle(ControlStyles.DoubleBuffer, value: true);
			// Captured before DrawMode changes, because switching to owner draw rewrites
			// ItemHeight.
			_defaultItemHeight = ItemHeight;
			// Setting this runs SetItemSize when it changes the current mode.
			DrawMode = DrawMode.OwnerDrawVariable;

			if (themeManager != null)
			{
				themeManager.AddControl(this);
				// Unregisters on dispose so that the theme manager drops this control.
				Disposed += (object? _, EventArgs _) => themeManager.RemoveControl(this);
			}
		}

		public ControlInfo ControlInfo => _controlInfo!;

		public override DrawMode DrawMode
		{
			get => base.DrawMode;
			set
			{
				if (value != base.DrawMode)
				{
					base.DrawMode = value;
					SetItemSize();
				}
			}
		}

		public StringTrimming? StringTrimming { get; set; }

		private void SetItemSize()
		{
			using Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
			graphics.PageUnit = GraphicsUnit.Pixel;
			// Pixel font height plus 4px. A font 15px tall gives rows 19px high.
			ItemHeight = 4 + (int)Font.GetHeight(graphics);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			// Skips calls with no valid item, such as index -1 on an empty list.
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}

			if (Items[e.Index] is ListItemEx listItemEx)
			{
				if (e.Index == _lastHoverItemIndex)
				{
					// Adds HotLight to the state, so a ListItemEx can draw its hover look.
					var eventArgs = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State | DrawItemState.HotLight, e.ForeColor, e.BackColor);
					listItemEx.OnDrawItem(this, eventArgs);
				}
				else
				{
					listItemEx.OnDrawItem(this, e);
				}

				return;
			}

			// One pixel narrower, so the outline's right edge stays inside the item.
			var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
			DrawItemRectangle(e.State, e.Index, e.Graphics, bounds);
			var obj = Items[e.Index];
			if (string.IsNullOrEmpty(DisplayMember) == false)
			{
				ICustomTypeDescriptor? customTypeDescriptor = obj as ICustomTypeDescriptor;
				// Looks up the DisplayMember property through the item's own descriptor first,
				// then the type's descriptor, then plain reflection. If none finds it, the item
				// itself is shown.
				var descriptor = (customTypeDescriptor?.GetProperties() ?? TypeDescriptor.GetProperties(obj.GetType())).Find(DisplayMember, false);
				if (descriptor != null)
				{
					obj = descriptor.GetValue(obj);
				}
				else
				{
					PropertyInfo property = obj.GetType().GetProperty(DisplayMember);
					obj = ((property == null) ? obj : property.GetValue(obj, null));
				}
			}

			using var stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.FormatFlags = StringFormatFlags.NoWrap;
			stringFormat.Trimming = StringTrimming ?? System.Drawing.StringTrimming.None;
			using var brush = new SolidBrush(ForeColor);
			string text = (obj != null) ? obj.ToString() : "(null)";
			ControlRendering.DrawString(e.Graphics, text, Font, brush, bounds, stringFormat);
		}

		protected void DrawItemRectangle(DrawItemState state, int itemIndex, Graphics graphics, Rectangle bounds)
		{
			// Focus wins over selection and hover and gets its own fill.
			if ((state & DrawItemState.Focus) != 0)
			{
				graphics.FillRectangle(ControlRendering.Brushes.Focused, bounds);
				graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else if (((state & DrawItemState.Selected) != 0) || (itemIndex == this.LastHoverItemIndex))
			{
				graphics.FillRectangle(ControlRendering.Brushes.Selected, bounds);
				graphics.DrawRectangle(ControlRendering.Pens.SelectedText, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
			}
			else
			{
				using var brush = new SolidBrush(BackColor);
				graphics.FillRectangle(brush, bounds);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ForceMeasureItems();
		}

		/// <summary>
		/// For each item, measures it again and compares the first SendMessage result with the
		/// measured height. On a mismatch it sends the second message with the index and the new
		/// height.
		/// </summary>
		protected void ForceMeasureItems()
		{
			if (Items.Count == 0)
			{
				return;
			}

			for (int i = 0; i < Items.Count; i++)
			{
				using Graphics graphics = CreateGraphics();
				var e = new MeasureItemEventArgs(graphics, i, ItemHeight);
				OnMeasureItem(e);
				if ((int)SendMessage(Handle, 417u, (IntPtr)i, (IntPtr)0) != e.ItemHeight)
				{
					SendMessage(Handle, 416u, (IntPtr)i, (IntPtr)e.ItemHeight);
				}
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs? e)
		{
			try
			{
				// Before the handle exists, measuring is skipped and e keeps the height it was
				// given.
				if (!IsHandleCreated)
				{
					return;
				}

				if (e == null || ((e.Index < 0) || (e.Index >= Items.Count)))
				{
					return;
				}

				if (Items[e.Index] is ListItemEx listItemEx)
				{
					listItemEx.OnMeasureItem(this, e);
				}
				else
				{
					base.OnMeasureItem(e);
				}
			}
			catch (Exception)
			{
			}
		}

		public Font? SubtitleFont
		{
			get => _subtitleFont;
			set => _subtitleFont = value;
		}

		public void AddItem(ListItemEx item)
		{
			// Owner drawing is required for the ListItemEx draw and measure hooks to run.
			DrawMode = DrawMode.OwnerDrawVariable;
			Items.Add(item);
		}

		public void RemoveByItemValue(object value)
		{
			// == on object operands compares references, so only the same instance matches. Only
			// the first match is removed, and nothing happens if there is none.
			ListItemEx listItemEx = (from item in Items.OfType<ListItemEx>()
									 where item.Value == value
									 select item).FirstOrDefault();
			if (listItemEx != null)
			{
				Items.Remove(listItemEx);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Hover is tracked only in owner-draw modes, because only those modes paint it.
			if (DrawMode == DrawMode.OwnerDrawFixed || DrawMode == DrawMode.OwnerDrawVariable)
			{
				PerformOptimalInvalidation(new Point(e.X, e.Y));
			}

		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_lastHoverItemIndex >= 0)
			{
				Rectangle itemRectangle = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(itemRectangle);
			}
		}

		/// <summary>
		/// Repaints only the old and the new hovered row instead of the whole list. Moving off all
		/// items clears the hover.
		/// </summary>
		public void PerformOptimalInvalidation(Point mouseLocation)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				Rectangle itemRectangle = GetItemRectangle(i);
				if (itemRectangle.Contains(mouseLocation))
				{
					if (i != _lastHoverItemIndex)
					{
						if (_lastHoverItemIndex >= 0)
						{
							Rectangle itemRectangle2 = GetItemRectangle(_lastHoverItemIndex);
							_lastHoverItemIndex = -1;
							Invalidate(itemRectangle2);
						}

						_lastHoverItemIndex = i;
						Invalidate(itemRectangle);
					}

					return;
				}
			}

			if (_lastHoverItemIndex >= 0)
			{
				Rectangle itemRectangle3 = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(itemRectangle3);
			}
		}

		public int LastHoverItemIndex => this._lastHoverItemIndex;

		public IEnumerable<ColorableElement> GetElements()
		{
			// Calling this removes the border as a side effect.
			this.BorderStyle = BorderStyle.None;
			return new ColorableElement[] {
				new()
				{
					ControlType = ControlType.ListBox,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = color,
				},
				new() {
					ControlType = ControlType.ListBox,
					ElementType = ElementType.ForeColor,
					ApplyColor = color => ForeColor = color,
				},
			};
		}

		public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();
	}
}
