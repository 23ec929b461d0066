/*
 * Owner-draws a list box whose rows show an optional picture followed by text. The picture is
 * found through each ChartTypeItem's ImageIndex in the ImageList collection. ImageSize sets both
 * the drawn picture size and the row height, and OnDrawItem lays out the image and the text from
 * it. RecalcItemWidth measures the widest item text and caches it. It then switches the box
 * between a single column and up to ten columns so the columns fill the client width. Resizing
 * reuses the cached width, while a font change forces a new measurement.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal sealed class ImageListBox : ListBox
	{
		/// <summary>
		/// Padding in pixels around the image and between the image and the text.
		/// </summary>
		private const int IMAGE_GAPS = 4;
		private IList imageList;//Image colleciton
		private Size imageSize = Size.Empty;
		private int _maxItemWidth;

		public ImageListBox() : base()
		{
			base.DrawMode = DrawMode.OwnerDrawFixed;
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// Gets and sets the size of the image to be displayed
		/// </summary>
		public Size ImageSize
		{
			get
			{
				return imageSize;
			}
			set
			{
				imageSize = value;
				// Row height leaves a gap above and below the image, e.g. a 32-pixel-high image
				// gives 40-pixel rows.
				ItemHeight = imageSize.Height + 2 * IMAGE_GAPS;
			}
		}

		/// <summary>
		/// Gets and sets the image collection
		/// </summary>
		[TypeConverter(typeof(ReferenceConverter))]
		public IList ImageList
		{
			get { return imageList; }
			set
			{
				imageList = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets the image at the specified index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private Image getImage(int index)
		{
			// Items that are not ChartTypeItem, indexes out of range and list entries that are not
			// Image all end in null, so the row is drawn as text only.
			int imageListIndex = -1;
			if (0 <= index && index < Items.Count)
			{
				if (Items[index] is ChartTypeItem)
				{
					imageListIndex = ((ChartTypeItem)Items[index]).ImageIndex;
				}
			}

			if (imageList != null && 0 <= imageListIndex && imageListIndex < imageList.Count)
				return imageList[imageListIndex] as Image;

			return null;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			//Draw the background color depending on whether the item is selected
			e.DrawBackground();

			// Index is -1 when the box is empty, so only the background is painted then.
			if (0 > e.Index || e.Index >= Items.Count) return;

			//Draw the item's image
			Rectangle bounds = Rectangle.Empty;
			Image image = getImage(e.Index);
			if (image != null)
			{
				bounds = new Rectangle(e.Bounds.Location, imageSize);
				bounds.Offset(IMAGE_GAPS, IMAGE_GAPS);
				e.Graphics.DrawImage(image, bounds);
			}

			// Draw the item's text
			Rectangle textBounds = e.Bounds;
			// With no image, bounds stays empty and the text starts 4 pixels in; a 16-pixel-wide
			// image moves it to 20 pixels and narrows it by 24.
			textBounds.X += bounds.Width + IMAGE_GAPS;
			textBounds.Width -= bounds.Width + 2 * IMAGE_GAPS;

			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center; //center vertically
			format.FormatFlags |= StringFormatFlags.NoWrap;

			e.Graphics.DrawString(
				Items[e.Index].ToString(),
				e.Font,
				SystemBrushes.WindowText,
				textBounds,
				format);
			
			//Draw the focus rectangle if necessary
			e.DrawFocusRectangle();
		}

		[Browsable(false)]
		public override DrawMode DrawMode
		{
			get
			{
				return base.DrawMode;
			}
			set
			{
				// The assigned value is ignored, so the box always stays OwnerDrawFixed.
				base.DrawMode = DrawMode.OwnerDrawFixed;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// false keeps the cached text width unless nothing has been measured yet.
			RecalcItemWidth(false);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			RecalcItemWidth(true);
		}

		/// <summary>
		/// Callers that add or change items need textChanged true; with false, the cached widest
		/// text is reused and only the column layout follows the new client width.
		/// </summary>
		public void RecalcItemWidth(bool textChanged)
		{
			// recalculate the column width using Math.Floor
			// because of a windows forms bug.
			if (textChanged || _maxItemWidth == 0)
			{
				_maxItemWidth = 0;

				if (Items.Count > 0)
				{
					try
					{
						Bitmap alignBitmap = null;
						Graphics g = null;
						try
						{
							if (this.IsHandleCreated)
								g = this.CreateGraphics();
						}
						catch 
						{
						}
						if (g == null)
						{
							// Without a window handle, the text is measured on a throwaway 1x1
							// bitmap.
							g = Graphics.FromImage(alignBitmap = new Bitmap(1, 1));
						}
						foreach(object item in Items)
						{
							// ChartTypeItem entries are measured by the text of their wrapped
							// object.
							object o = item is ChartTypeItem ? (item as ChartTypeItem).Object : item;
							_maxItemWidth = Math.Max(_maxItemWidth, (int)g.MeasureString(o.ToString(), this.Font).Width);
						}
						g.Dispose();
						if (alignBitmap != null)
							alignBitmap.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}

			int columnWidth = this._maxItemWidth + 3 * IMAGE_GAPS + ImageSize.Width;
			// Widest text 60 and a 16-wide image give 88-pixel columns; a 300-pixel client fits 3,
			// while an 80-pixel client gives 0, which is raised to 1.
			int columns = (int)Math.Floor((double)this.ClientSize.Width / (double)columnWidth);
			// limit the values to [1, 10]
			columns = Math.Min(Math.Max(1, columns), 10);
			bool multiColumn = columns > 1;
			if (this.MultiColumn != multiColumn)
			{
				this.MultiColumn = multiColumn;
			}
			if (this.MultiColumn)
			{
				// Each column gets an equal share less one pixel, e.g. 300 / 3 - 1 = 99.
				columnWidth = this.ClientSize.Width / columns - 1;
				this.ColumnWidth = columnWidth;
			}
		}
	}
}
