/*
 * A drop-down strip that lays its menu items out side by side as equal-sized tiles, each with its
 * image centred at the top and its text centred below. On every layout pass the strip measures
 * each HorizontalMenuItem against one Graphics from CreateGraphics. It takes the largest width and
 * the largest height found, never going below MinItemSize, and assigns that size to every item.
 * Items paint their own background, text and image through the owner's renderer, whose colour
 * table sets the selected fill and the borders. Checked items get their own background colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal class HorizontalToolStrip : ToolStripDropDown
	{
		/// <summary>
		/// Five pixels of padding on every side of the strip, around all items.
		/// </summary>
		private static readonly Padding ToolStripPadding = new Padding(5);

		private sealed class HorizontalToolStripRenderer : ToolStripProfessionalRenderer
		{
			public HorizontalToolStripRenderer()
				: base(new HorizontalToolStripColorTable())
			{ }

			private sealed class HorizontalToolStripColorTable : ProfessionalColorTable
			{
				public override Color MenuItemSelected => Color.FromArgb(213, 225, 242);

				public override Color MenuItemBorder => Color.Transparent;

				public override Color MenuBorder => Color.FromArgb(198, 198, 198);
			}
		}

		internal sealed class HorizontalMenuItem : ToolStripMenuItem
		{
			private const int TextHorizontalMargin = 5;
			private const int TopContentMargin = 10;
			private const int BottomContentMargin = 15;
			private const int ImageBottomMargin = 10;

			private const TextFormatFlags ToolStripItemTextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

			/// <summary>
			/// The smallest tile size; both the measured item sizes and the strip's shared size are
			/// clamped up to it.
			/// </summary>
			internal static readonly Size MinItemSize = new Size(64, 92);

			private static readonly Color CheckedItemBackground = Color.FromArgb(194, 213, 242);

			public HorizontalMenuItem()
			{
				// DisplayStyle None keeps the base item from drawing text or image itself, so
				// OnPaint can place them in the stacked layout.
				DisplayStyle = ToolStripItemDisplayStyle.None;
				AutoSize = false;
				Size = MinItemSize;
				CheckOnClick = true;
			}

			/// <summary>
			/// The text is measured on an unbounded layout rectangle, so it stays on one line.
			/// Example: text 40x15 with a 32x32 image gives width max(32, 40+10)=50 and height
			/// 10+32+10+15+15=82; both are then raised to the 64x92 minimum.
			/// </summary>
			internal Size GetDesiredSize(Graphics g)
			{
				using StringFormat format = new StringFormat();
				RectangleF layRect = new RectangleF(0, 0, float.MaxValue, float.MaxValue);
				CharacterRange[] ranges = new[] { new CharacterRange(0, Text.Length) };
				format.SetMeasurableCharacterRanges(ranges);
				Region[] regions = g.MeasureCharacterRanges(Text, Font, layRect, format);
				RectangleF textBounds = regions[0].GetBounds(g);

				var textSize = Size.Ceiling(textBounds.Size);
				var imageSize = Image == null ? Size.Empty : Image.Size;

				var desiredWidth = Math.Max(imageSize.Width, textSize.Width + TextHorizontalMargin * 2);
				var desiredHeight = TopContentMargin + imageSize.Height + ImageBottomMargin + textSize.Height + BottomContentMargin;

				return new Size(Math.Max(desiredWidth, MinItemSize.Width), Math.Max(desiredHeight, MinItemSize.Height));
			}

			protected override void OnCheckedChanged(EventArgs e)
			{
				// Unchecking sets the back colour to Transparent, so the renderer's own background
				// shows through again.
				BackColor = Checked ? CheckedItemBackground : Color.Transparent;
				base.OnCheckedChanged(e);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				// With no owner there is no renderer, so only the base painting is done.
				if (Owner == null)
				{
					return;
				}

				var menuItemEventArgs = new ToolStripItemRenderEventArgs(e.Graphics, this);
				Owner.Renderer.DrawMenuItemBackground(menuItemEventArgs);

				var textRectWidth = Width - TextHorizontalMargin * 2;
				var imageHeight = Image == null ? 0 : Image.Height;
				// The text rectangle starts below the image plus its bottom margin and fills the
				// height left above the bottom margin, matching the sum used in GetDesiredSize.
				var textRectangle = new Rectangle(TextHorizontalMargin, TopContentMargin + imageHeight + ImageBottomMargin, textRectWidth, Height - BottomContentMargin - TopContentMargin - imageHeight - ImageBottomMargin);

				var textRenderEventArgs = new ToolStripItemTextRenderEventArgs(e.Graphics, this, Text, textRectangle, ForeColor, Font, ToolStripItemTextFormatFlags);
				Owner.Renderer.DrawItemText(textRenderEventArgs);

				if (Image != null)
				{
					var imageRectangle = new Rectangle((Width - Image.Width) / 2, TopContentMargin, Image.Width, Image.Height);
					var imageRenderArgs = new ToolStripItemImageRenderEventArgs(e.Graphics, this, Image, imageRectangle);
					Owner.Renderer.DrawItemImage(imageRenderArgs);
				}
			}
		}

		public HorizontalToolStrip()
		{
			LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			RenderMode = ToolStripRenderMode.Professional;
			Renderer = new HorizontalToolStripRenderer();
			Padding = ToolStripPadding;
			DropShadowEnabled = false;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			// Items are resized before base.OnLayout so the stacking layout uses the new sizes.
			DoLayout();

			base.OnLayout(e);
		}

		private void DoLayout()
		{
			if (Items.Count <= 0)
			{
				return;
			}

			var desiredSize = GetDesiredItemSize();

			// Every item must be a ToolStripMenuItem, or this Cast throws. Plain menu items are
			// resized too, but only HorizontalMenuItems are measured.
			foreach (var item in Items.Cast<ToolStripMenuItem>())
			{
				item.Size = desiredSize;
			}
		}

		private Size GetDesiredItemSize()
		{
			var desiredSize = HorizontalMenuItem.MinItemSize;

			using (var g = CreateGraphics())
			{
				foreach (var item in Items.OfType<HorizontalMenuItem>())
				{
					var itemDesiredSize = item.GetDesiredSize(g);
					desiredSize.Width = Math.Max(desiredSize.Width, itemDesiredSize.Width);
					desiredSize.Height = Math.Max(desiredSize.Height, itemDesiredSize.Height);
				}
			}

			return desiredSize;
		}
	}
}
