/*
 * An owner-drawn list entry that holds an optional image, a title, an optional subtitle and a free
 * value, and measures and paints itself for a ListBoxEx owner. The owner calls OnMeasureItem to
 * size the row and OnDrawItem to paint it. Both go through LayoutItem, which computes the image,
 * title and subtitle rectangles from the item's top-left corner, so the measured size and the
 * drawn layout agree. The image is rescaled to the current DPI when the item is built, belongs to
 * the item and is released in Dispose. Hovered and selected rows get a filled background and a
 * border, and a border shared with the selected row next to it is left out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
// The image's DPI scaling is the viewer's DpiScaling extension.
using static GrapeCity.ActiveReports.Viewer.Win.Internal.DpiScaling;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	public class ListItemEx : IDisposable
	{
		private object _value;
		private readonly string _subText;
		private readonly Image _image;
		/// <summary>
		/// One pixel is trimmed from the hover and selection rectangle so its outline stays inside
		/// the row, and the image is nudged in by the same amount.
		/// </summary>
		private const int listItemBorderSpacing = 1;
		private const int listItemPadding = 2;
		private const int linePaddingRight = 4;

		public ListItemEx(Image image, string text, object value)
			: this(image, text, string.Empty, value) { }

		public ListItemEx(Image image, string text, string subtext, object value)
		{
			// The as-cast leaves _image null when the scaled result is not a Bitmap. LayoutItem
			// then reserves no image area.
			_image = (image == null ? null : image.ScaleToCurrentDpi(image.Size) as Bitmap);
			this.Text = text;
			_subText = subtext;
			_value = value;
		}

		public string Text { get; set; }
		public string SubText => _subText;
		public Image Image => _image;
		public object Value { get => _value; set => _value = value; }

		internal virtual void OnDrawItem(ListBoxEx owner, DrawItemEventArgs e)
		{
			if (owner == null)
				return;

			// a hover item right above or right below the selected item //
			// leaves out the border it shares with the selected item     //
			bool isItemBelowSelectedItem = ((e.State & DrawItemState.HotLight) != 0 && (e.Index - owner.SelectedIndex == 1));
			bool isItemAboveSelectedItem = ((e.State & DrawItemState.HotLight) != 0 && (e.Index - owner.SelectedIndex == -1));

			Brush brush;
			Brush textBrush;
			Pen pen;
			Rectangle itemRectangle;
			// Hover is tested before selection, so a hovered row that is also selected takes this
			// branch. Both branches paint the same colors.
			if ((e.State & DrawItemState.HotLight) != 0)
			{
				brush = new SolidBrush(owner.ControlRendering.Colors.Selected);
				textBrush = new SolidBrush(owner.ForeColor);
				pen = new Pen(owner.ControlRendering.Colors.ActiveCaptionStart);
				itemRectangle = e.Bounds;
				// The width and height shrink by one because DrawRectangle covers Width+1 by
				// Height+1 pixels, and the full size would spill into the next row.
				itemRectangle.Height -= listItemBorderSpacing;
				itemRectangle.Width -= listItemBorderSpacing;
			}
			else if ((e.State & DrawItemState.Selected) != 0)
			{
				brush = new SolidBrush(owner.ControlRendering.Colors.Selected);
				textBrush = new SolidBrush(owner.ForeColor);
				pen = new Pen(owner.ControlRendering.Colors.ActiveCaptionStart, 1);
				itemRectangle = e.Bounds;
				itemRectangle.Height -= listItemBorderSpacing;
				itemRectangle.Width -= listItemBorderSpacing;
			}
			else
			{
				brush = new SolidBrush(owner.BackColor);
				textBrush = new SolidBrush(owner.ForeColor);
				pen = new Pen(owner.ControlRendering.Colors.ActiveCaptionStart);
				// An empty rectangle means "no border". The check before drawing the border tests
				// for it.
				itemRectangle = Rectangle.Empty;
			}

			Rectangle imageLayout;
			Rectangle titleLayout;
			Rectangle subtitleLayout;

			// LayoutItem returns rectangles relative to (0,0), so each one is moved to the row's
			// position next.
			LayoutItem(owner, e.Graphics, out imageLayout, out titleLayout, out subtitleLayout);

			imageLayout.Offset(e.Bounds.Location);
			titleLayout.Offset(e.Bounds.Location);
			subtitleLayout.Offset(e.Bounds.Location);

			e.Graphics.FillRectangle(brush, e.Bounds);

			// Only the size is compared, because Offset moved even an empty rectangle's location.
			// With no image the size stays empty.
			if (imageLayout.Size != Size.Empty)
			{
				owner.ControlRendering.DrawImage(e.Graphics, _image, imageLayout.X + listItemBorderSpacing, imageLayout.Y + listItemBorderSpacing);
			}

			owner.ControlRendering.DrawString(e.Graphics, this.Text, owner.Font, textBrush, titleLayout);

			if (subtitleLayout.Size != Size.Empty)
			{
				// A separator line runs under the title when there is a subtitle, stopping 6
				// pixels short of the title's right edge.
				owner.ControlRendering.DrawEdge(e.Graphics, new Point(titleLayout.Left, titleLayout.Bottom), new Point(titleLayout.Right - 6, titleLayout.Bottom));
				owner.ControlRendering.DrawString(e.Graphics, this.SubText, owner.SubtitleFont, textBrush, subtitleLayout);
			}

			try
			{
				if (!itemRectangle.IsEmpty)
				{
					if (isItemBelowSelectedItem)
					{
						DrawRectangleWithoutTopBorder(e.Graphics, pen, itemRectangle);
					}
					else if (isItemAboveSelectedItem)
					{
						DrawRectangleWithoutBottomBorder(e.Graphics, pen, itemRectangle);
					}
					else
					{
						e.Graphics.DrawRectangle(pen, itemRectangle);
					}
				}
			}
			finally
			{
				// The pen is released in finally. The brushes are released at the end of the
				// method.
				pen.Dispose();
			}

			// The focus rectangle is drawn last, so it sits on top of the fill and border.
			if ((e.State & DrawItemState.Focus) != 0)
			{
				e.DrawFocusRectangle();
			}

			textBrush.Dispose();
			brush.Dispose();
		}

		/// <summary>
		/// Draws the bottom, left and right edges. The bottom edge is at Y+Height to match the
		/// extent of DrawRectangle.
		/// </summary>
		private static void DrawRectangleWithoutTopBorder(Graphics graphics, Pen pen, Rectangle itemRectangle)
		{
			graphics.DrawLine(pen, itemRectangle.X, itemRectangle.Y + itemRectangle.Height, itemRectangle.X + itemRectangle.Width, itemRectangle.Y + itemRectangle.Height);
			graphics.DrawLine(pen, itemRectangle.X, itemRectangle.Y, itemRectangle.X, itemRectangle.Y + itemRectangle.Height);
			graphics.DrawLine(pen, itemRectangle.X + itemRectangle.Width, itemRectangle.Y, itemRectangle.X + itemRectangle.Width, itemRectangle.Y + itemRectangle.Height);
		}

		/// <summary>
		/// Draws the top, left and right edges, leaving out the bottom edge that touches the
		/// selected row below.
		/// </summary>
		private static void DrawRectangleWithoutBottomBorder(Graphics graphics, Pen pen, Rectangle itemRectangle)
		{
			graphics.DrawLine(pen, itemRectangle.X, itemRectangle.Y, itemRectangle.X + itemRectangle.Width, itemRectangle.Y);
			graphics.DrawLine(pen, itemRectangle.X, itemRectangle.Y, itemRectangle.X, itemRectangle.Y + itemRectangle.Height);
			graphics.DrawLine(pen, itemRectangle.X + itemRectangle.Width, itemRectangle.Y, itemRectangle.X + itemRectangle.Width, itemRectangle.Y + itemRectangle.Height);
		}

		internal virtual void OnMeasureItem(ListBoxEx owner, MeasureItemEventArgs e)
		{
			if (owner == null)
				return;

			Rectangle itemImageRectangle;
			Rectangle itemTitleRectangle;
			Rectangle itemSubtitleRectangle;

			LayoutItem(owner, e.Graphics, out itemImageRectangle, out itemTitleRectangle, out itemSubtitleRectangle);
			// Example with no image or subtitle and a title 15 pixels high: the title rectangle is
			// at Y=2 and 19 high, so its bottom is 21 and ItemHeight is 2+21=23. ItemWidth is the
			// title's right edge, which is the control width minus 2.
			e.ItemHeight = listItemPadding + Math.Max(itemImageRectangle.Height, Math.Max(itemSubtitleRectangle.Bottom, itemTitleRectangle.Bottom));
			e.ItemWidth = Math.Max(itemSubtitleRectangle.Right, itemTitleRectangle.Right);
		}

		/// <summary>
		/// Uses the owner's current width, so the title always stretches to the control edge. Only
		/// heights and the subtitle width come from measuring text.
		/// </summary>
		private void LayoutItem(ListBoxEx control, Graphics graphics, out Rectangle itemImageRectangle, out Rectangle itemTitleRectangle, out Rectangle itemSubtitleRectangle)
		{
			// lay out the image rectangular area   //
			itemImageRectangle = Rectangle.Empty;
			if (Image != null)
			{
				// The image sits 4 pixels in from the left and top. Its Y can be moved later to
				// center it vertically.
				itemImageRectangle = new Rectangle(4, 4, Image.Width, Image.Height);
			}

			// Text starts 6 pixels right of the image, or at X=6 when there is no image, because
			// an empty rectangle's Right is 0.
			int textIndent = (itemImageRectangle.Right + 6);
			int itemWidth = control.Width;

			// lay out the title  //
			SizeF titleSizeF = graphics.MeasureString((string.IsNullOrEmpty(this.Text) ? " " : this.Text),
				control.Font,
				itemWidth - (textIndent + listItemPadding),
				StringFormat.GenericTypographic);
			// An empty title is measured as a single space, so the row still gets one line of
			// height.
			Size titleSize = Size.Round(titleSizeF);

			// The title width is the space left after the indent and right padding, not the
			// measured text width.
			itemTitleRectangle = new Rectangle(textIndent, listItemPadding, itemWidth - (textIndent + listItemPadding), titleSize.Height);

			// lay out the subtitle     //
			if (!string.IsNullOrEmpty(this.SubText))
			{
				SizeF subtitleSizeF = graphics.MeasureString(this.SubText, control.SubtitleFont,
					itemWidth - (textIndent + listItemPadding),
					StringFormat.GenericTypographic);
				Size subtitleSize = Size.Round(subtitleSizeF);

				// The subtitle goes 1 pixel below the title, with 2 extra pixels of height.
				itemSubtitleRectangle = new Rectangle(textIndent, itemTitleRectangle.Bottom + listItemBorderSpacing, subtitleSize.Width, subtitleSize.Height + 2);
			}
			else
			{
				itemSubtitleRectangle = Rectangle.Empty;
				// With no subtitle the title grows by 4 pixels and is centered against the image.
				// Example: image 32 high and title 15 high give Y=max(2,(32-15)/2)=8.
				itemTitleRectangle.Height += listItemPadding + listItemBorderSpacing + 1;
				int height = Math.Max(titleSize.Height, itemImageRectangle.Height);
				itemTitleRectangle.Y = Math.Max(listItemPadding, (height - titleSize.Height) / 2);
			}

			// Example with a subtitle: title 15 plus subtitle 13+2 gives 30. A 16-pixel image is
			// then moved to Y=(30-16)/2=7, replacing its starting Y of 4.
			int totalHeight = Math.Max(itemImageRectangle.Height, (itemSubtitleRectangle.Height + itemTitleRectangle.Height));

			// move rectangle to center //
			if (itemImageRectangle.Height < totalHeight)
			{
				itemImageRectangle.Y = (totalHeight - itemImageRectangle.Height) / 2;
			}
		}

		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// Releases the image this item holds. The Image property returns that same object, so it
		/// must not be used after disposal.
		/// </summary>
		public void Dispose()
		{
			if (_image != null)
			{
				_image.Dispose();
			}
		}
	}
}
