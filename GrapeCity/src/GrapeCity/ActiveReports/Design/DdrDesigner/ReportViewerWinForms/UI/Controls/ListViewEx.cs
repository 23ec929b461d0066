/*
 * An owner-drawn, single-select details list with no header or border that paints its own row
 * highlights and tracks which row the mouse is over. Mouse moves run PerformOptimalInvalidation,
 * which updates _lastHoverItemIndex and repaints only the old and new hovered rows.
 * DrawItemRectangle then highlights the hovered row the same way as a selected one. When the
 * control is disabled, rows paint grayed and the scroll bars are turned off through the user32
 * EnableScrollBar call. Height and font come from the ControlInfo the renderer supplies for this
 * type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[ToolboxItem(false)]
	public sealed class ListViewEx : ListView, ILayoutControl, ILayoutIndentable
	{
		#region Interop - user32.dll

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool EnableScrollBar(HandleRef hWnd, int nSBFlags, int nArrowFlags);
		#endregion

		private readonly ControlInfo _controlInfo;
		private int _indentions;
		private readonly ControlRendering _controlRendering;
		/// <summary>
		/// -1 means no row is hovered. Before it changes, the old row's bounds are invalidated so
		/// its highlight gets erased.
		/// </summary>
		private int _lastHoverItemIndex = -1;

		public ListViewEx(IServiceProvider serviceProvider) : base()
		{
			View = System.Windows.Forms.View.Details;
			HeaderStyle = ColumnHeaderStyle.None;
			_controlRendering = new ControlRendering(serviceProvider, null);
			_controlInfo = _controlRendering.ControlInfo(typeof(ListViewEx));
			Height = _controlInfo.Height;
			Font = _controlInfo.Font;
			ForeColor = _controlRendering.Colors.WindowText;
			OwnerDraw = true;
			MultiSelect = false;
			BorderStyle = BorderStyle.None;
			FullRowSelect = true;
			HideSelection = false;
			// Keeps the scroll bars enabled or disabled to match the control.
			EnabledChanged += (s, e) => { EnableScrollBars(Enabled); };
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			PerformOptimalInvalidation(new Point(e.X, e.Y));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_lastHoverItemIndex >= 0)
			{
				var rect = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(rect);
			}
		}

		/// <summary>
		/// Any exception from the base disposal is caught and dropped.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
			}
			catch { }
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			// One pixel narrower so the outline drawn at full width stays inside the row.
			Rectangle rectangle = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
			ListViewItemStates listViewItemState = e.State;

			if ((e.State & ListViewItemStates.Selected) != 0)
			{
				// The item's own Selected flag decides, even when the draw state still reports
				// Selected.
				if (!e.Item.Selected)
				{
					listViewItemState = listViewItemState & ~ListViewItemStates.Selected;
				}
			}
			if (!Enabled)
			{
				// Grayed is checked before Selected in DrawItemRectangle, so a disabled list shows
				// no selection, but it still shows hover.
				listViewItemState |= ListViewItemStates.Grayed;
			}

			DrawItemRectangle(listViewItemState, e.ItemIndex, e.Graphics, rectangle);

			// The image is drawn only when its index is within the list's image collection, at the
			// row's top-left corner.
			if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageList.Images != null && e.Item.ImageIndex < e.Item.ImageList.Images.Count)
			{
				e.Graphics.DrawImage(e.Item.ImageList.Images[e.Item.ImageIndex], e.Bounds.X, e.Bounds.Y);
			}
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			if (e.Item.ImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageList.Images != null)
			{
				// In the first column the text moves right by the image width. This path draws
				// normal text even when the control is disabled.
				if (e.Item.ImageIndex < e.Item.ImageList.Images.Count && e.ColumnIndex == 0)
				{
					int imageWidth = e.Item.ImageList.Images[e.Item.ImageIndex].Size.Width;
					Rectangle rectangle = new Rectangle(e.Bounds.X + imageWidth, e.Bounds.Y, e.Bounds.Width - imageWidth, e.Bounds.Height);

					e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, rectangle);
					return;
				}
			}
			if (Enabled)
			{
				e.Graphics.DrawString(e.SubItem.Text, Font, _controlRendering.Brushes.WindowText, e.Bounds);
				return;
			}

			ControlPaint.DrawStringDisabled(e.Graphics, e.SubItem.Text, Font, _controlRendering.Colors.ControlBackground, e.Bounds, TextFormatFlags.Default);
		}

		/// <summary>
		/// Priority order: hot, then grayed, then selected or mouse-hovered, then the plain back
		/// color.
		/// </summary>
		private void DrawItemRectangle(ListViewItemStates itemState, int itemIndex, Graphics graphics, Rectangle rectangle)
		{
			if ((itemState & ListViewItemStates.Hot) != 0)
			{
				graphics.FillRectangle(_controlRendering.Brushes.Focused, rectangle);
				graphics.DrawRectangle(_controlRendering.Pens.SelectedText, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height - 1);
			}
			else if ((itemState & ListViewItemStates.Grayed) != 0)
			{
				graphics.FillRectangle(_controlRendering.Brushes.ControlBackground, rectangle);
			}
			else if (((itemState & ListViewItemStates.Selected) != 0) || (itemIndex == _lastHoverItemIndex))
			{
				graphics.FillRectangle(_controlRendering.Brushes.Selected, rectangle);
				graphics.DrawRectangle(_controlRendering.Pens.SelectedText, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height - 1);
			}
			else
			{
				using (SolidBrush solidBrush = new SolidBrush(this.BackColor))
				{
					graphics.FillRectangle(solidBrush, rectangle);
				}
			}
		}

		/// <summary>
		/// An index at or past Count, such as a leftover hover index after items were removed,
		/// gives Rectangle.Empty.
		/// </summary>
		private Rectangle GetItemRectangle(int index) => index < Items.Count ? Items[index].Bounds : Rectangle.Empty;

		private void PerformOptimalInvalidation(Point point)
		{
			var itemsCount = Items.Count;
			for (int i = 0; i < itemsCount; i++)
			{
				var rect = GetItemRectangle(i);
				if (rect.Contains(point))
				{
					// The pointer is still over the same row, so nothing is repainted.
					if (i == _lastHoverItemIndex)
					{
						return;
					}

					if (_lastHoverItemIndex >= 0)
					{
						var temp = GetItemRectangle(_lastHoverItemIndex);
						_lastHoverItemIndex = -1;
						Invalidate(temp);
					}
					_lastHoverItemIndex = i;
					Invalidate(rect);
					return;
				}
			}
			// The pointer is over no row, so the last hover highlight is cleared.
			if (_lastHoverItemIndex >= 0)
			{
				var temp = GetItemRectangle(_lastHoverItemIndex);
				_lastHoverItemIndex = -1;
				Invalidate(temp);
			}
		}
		private void EnableScrollBars(bool state)
		{
			// Reading Handle creates the window handle if it does not exist yet.
			EnableScrollBar(new HandleRef(this, Handle), 0x0003, state ? 0 : 3);
		}

		#region ILayoutIndentable Members

		public int Indentions
		{
			get { return _indentions; }
			set { _indentions = value; }
		}

		#endregion

		#region ILayoutControl Members

		public ControlInfo ControlInfo
		{
			get { return _controlInfo; }
		}

		#endregion
	}
}
