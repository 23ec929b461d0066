/*
 * Builds a drop-down strip whose menu items sit side by side, each drawn as an image above
 * centered text. On every layout pass the strip asks each HorizontalMenuItem for the size its
 * image and measured text need. It takes the largest width and height, never below MinItemSize,
 * and gives that one size to every item so they all match. Colors come from a private professional
 * renderer, and each item paints its background, text and image through its owning strip's
 * renderer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Represents a <see cref="ToolStrip"/> container, that arranges its child items horizontally.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class HorizontalToolStrip : ToolStripDropDown
	{
		private static readonly Padding ToolStripPadding = new Padding(5);

		public HorizontalToolStrip()
		{
			LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			RenderMode = ToolStripRenderMode.Professional;
			Renderer = new HorizontalToolStripRenderer();
			Padding = ToolStripPadding;
			DropShadowEnabled = false;
		}
		
		/// <summary>
		/// Items are resized before base layout runs, so the stack layout places them at their
		/// final uniform size.
		/// </summary>
		protected override void OnLayout( LayoutEventArgs e )
		{
			DoLayout();
			base.OnLayout(e);
		}

		private void DoLayout()
		{
			// With no items there is nothing to size, so no Graphics is created for measuring.
			if ( Items.Count <= 0 )
				return;
			
			var desiredItemSize = GetDesiredItemSize();

			// The foreach casts each item, so every item in the strip must be a ToolStripMenuItem.
			foreach ( ToolStripMenuItem item in Items )
				item.Size = desiredItemSize;
		}

		private Size GetDesiredItemSize() 
		{
			// Starting from MinItemSize means an item never shrinks below 64 by 92, even when all
			// content is smaller; only HorizontalMenuItem entries are measured.
			var maxSize = HorizontalMenuItem.MinItemSize;
			
			using (var g = CreateGraphics())
			{
				foreach ( var item in Items.OfType<HorizontalMenuItem>() )
				{
					var size = item.GetDesiredSize(g);
					maxSize.Width = Math.Max(maxSize.Width, size.Width);
					maxSize.Height = Math.Max(maxSize.Height, size.Height);
				}
			}

			return maxSize;
		}
		
		private sealed class HorizontalToolStripRenderer : ToolStripProfessionalRenderer
		{
			public HorizontalToolStripRenderer()
				: base (new HorizontalToolStripColorTable())
			{
			}

			private sealed class HorizontalToolStripColorTable : ProfessionalColorTable
			{
				public override Color MenuItemSelected
				{
					get
					{
						return Color.FromArgb(213, 225, 242);  
					}
				}

				public override Color MenuItemBorder
				{
					get
					{
						return Color.Transparent;
					}
				}

				public override Color MenuBorder
				{
					get
					{
						return Color.FromArgb(198, 198, 198);
					}
				}
			}
		}

		/// <summary>
		/// Menu item that a click checks or unchecks, drawn with its image centered at the top and
		/// its text centered below, with a distinct background while checked.
		/// </summary>
		internal sealed class HorizontalMenuItem : ToolStripMenuItem
		{
			internal static readonly Size MinItemSize = new Size(64, 92);
			private static readonly Color CheckedItemBackground = Color.FromArgb(194, 213, 242);

			private const int TextHorizontalMargin = 5;
			private const int TopContentMargin = 10;
			private const int BottomContentMargin = 15;
			private const int ImageBottomMargin = 10;
			private const TextFormatFlags ToolStripItemTextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
			
			public HorizontalMenuItem()
			{
				DisplayStyle = ToolStripItemDisplayStyle.None;
				AutoSize = false;
				Size = MinItemSize;
				CheckOnClick = true;
			}

			/// <summary>
			/// Measures the text with no width limit, so it stays on one line, then adds the
			/// margins: a 32x32 image and 40x15 text give width max(32, 40+2*5)=50 and height
			/// 10+32+10+15+15=82, which the minimum raises to 64x92.
			/// </summary>
			internal Size GetDesiredSize( Graphics g )
			{
				var format = new StringFormat();
				var maxArea = new RectangleF(0, 0, float.MaxValue, float.MaxValue);
				var ranges = new[] {new CharacterRange(0, Text.Length)};
				format.SetMeasurableCharacterRanges(ranges);
				var regions = g.MeasureCharacterRanges(Text, Font, maxArea, format);
				format.Dispose();
				var textBounds = regions[0].GetBounds(g);
				var textSize = Size.Ceiling(textBounds.Size);
				var imageSize = Image == null ? Size.Empty : Image.Size;
				var width = Math.Max(imageSize.Width, textSize.Width + TextHorizontalMargin * 2);
				var height = TopContentMargin + imageSize.Height + ImageBottomMargin + textSize.Height + BottomContentMargin;
				return new Size(Math.Max(width, MinItemSize.Width), Math.Max(height, MinItemSize.Height));
			}

			protected override void OnCheckedChanged(EventArgs e)
			{
				BackColor = Checked ? CheckedItemBackground : Color.Transparent;
				base.OnCheckedChanged(e);
			}

			protected override void OnPaint( PaintEventArgs e)
			{
				base.OnPaint(e);

				// Without an owning strip there is no renderer, so only the base painting is done.
				if (Owner == null)
					return;
				
				var rendererEventArgs = new ToolStripItemRenderEventArgs(e.Graphics, this);
				Owner.Renderer.DrawMenuItemBackground(rendererEventArgs);

				var contentWidth = Width - TextHorizontalMargin * 2;
				var imageTopOffset = Image == null ? 0 : Image.Height;
				
				// The text area starts below the image and its bottom margin and ends
				// BottomContentMargin above the item's bottom edge; without an image the offset is
				// 0, so the text starts at Y 20.
				var textBounds = new Rectangle
				{
					X = TextHorizontalMargin,
					Y = TopContentMargin + imageTopOffset + ImageBottomMargin,
					Width = contentWidth,
					Height = Height - BottomContentMargin - TopContentMargin - imageTopOffset - ImageBottomMargin
				};
				var textArgs = new ToolStripItemTextRenderEventArgs(
					e.Graphics, this, Text, textBounds, ForeColor, Font, ToolStripItemTextFormatFlags);
				Owner.Renderer.DrawItemText(textArgs);

				if (Image != null)
				{
					// Centers the image horizontally: a 64-wide item and a 32-wide image give X =
					// 16.
					var imageBounds = new Rectangle
					{
						X = (Width - Image.Width) / 2,
						Y = TopContentMargin,
						Width = Image.Width,
						Height = Image.Height
					};
					var imageArgs = new ToolStripItemImageRenderEventArgs(e.Graphics, this, Image, imageBounds);
					Owner.Renderer.DrawItemImage(imageArgs);
				}
			}
		}
	}
}
