/*
 * Lays out a drop-down of large menu items side by side, each showing an image above a line of
 * text. On every layout pass, the strip measures each HorizontalMenuItem against a shared Graphics
 * and takes the largest width and largest height separately. It then gives every item that one
 * common size. Each item draws its own background, text and image through the owner's renderer,
 * using the same margin constants that produced its measurement. A private professional renderer
 * with its own colour table sets the hover colour and the border colours.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class HorizontalToolStrip : ToolStripDropDown
    {
        static readonly Padding ToolStripPadding = new Padding(5);
        #region Construction
        public HorizontalToolStrip()
        {
            // Items are placed in one horizontal row, with overflow allowed. The custom renderer
            // set next supplies the colours that each item's OnPaint draws with.
            LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            RenderMode = ToolStripRenderMode.Professional;
            Renderer = new HorizontalToolStripRenderer();
            Padding = ToolStripPadding;
            DropShadowEnabled = false;
        }
        #endregion
        protected override void OnLayout(LayoutEventArgs e)
        {
            // Sizes are assigned before the base layout runs, so the base pass stacks items that
            // already have their uniform size.
            DoLayout();
            base.OnLayout(e);
        }
        #region Private Methods
        void DoLayout()
        {
            // With no items there is nothing to size, and no Graphics is created.
            if (Items.Count <= 0)
                return;
            var size = GetDesiredItemSize();
            // Every item receives the same size. Only HorizontalMenuItem instances are measured,
            // but all items are enumerated as ToolStripMenuItem here.
            foreach (ToolStripMenuItem item in Items)
            {
                item.Size = size;
            }
        }
        Size GetDesiredItemSize()
        {
            // Starting from MinItemSize keeps the result at least 64 by 92. Width and height are
            // maximised independently, so the result may take its width from one item and its
            // height from another.
            Size size = HorizontalMenuItem.MinItemSize;
            using (Graphics graphics = CreateGraphics())
            {
                var items = Items.OfType<HorizontalMenuItem>();
                foreach (HorizontalMenuItem item in items)
                {
                    Size itemSize = item.GetDesiredSize(graphics);
                    size.Width = Math.Max(size.Width, itemSize.Width);
                    size.Height = Math.Max(size.Height, itemSize.Height);
                }
            }
            return size;
        }
        #endregion

        #region Nested type: HorizontalMenuItem

        /// <summary>
        /// The item's measurement and its painting both stack the same constants vertically: top
        /// margin, image, image margin, text, bottom margin. Changing one constant moves both the
        /// measured size and the drawn layout.
        /// </summary>
        internal sealed class HorizontalMenuItem : ToolStripMenuItem
        {
            internal static readonly Size MinItemSize = new Size(64, 92);
            private const int TextHorizontalMargin = 5;
            private const int TopContentMargin = 10;
            private const int BottomContentMargin = 15;
            private const int ImageBottomMargin = 10;
            static readonly Color CheckedItemBackground = Color.FromArgb(194, 213, 242);
            private const TextFormatFlags ToolStripItemTextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            public HorizontalMenuItem()
            {
                // With DisplayStyle None, the base paint draws neither image nor text; OnPaint
                // draws both in its own layout. AutoSize is off so that the size DoLayout assigns
                // is kept.
                DisplayStyle = ToolStripItemDisplayStyle.None;
                AutoSize = false;
                Size = MinItemSize;
                CheckOnClick = true;
            }

            internal Size GetDesiredSize(Graphics graphics)
            {
                StringFormat format = new StringFormat();

                // The unbounded rectangle and a single range covering the whole Text make
                // regions[0] the bounds of the entire unwrapped string.
                RectangleF rect = new RectangleF(0f, 0f, float.MaxValue, float.MaxValue);
                CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, Text.Length) };
                format.SetMeasurableCharacterRanges(ranges);
                Region[] regions = graphics.MeasureCharacterRanges(Text, Font, rect, format);
                format.Dispose();

                var textBounds = regions[0].GetBounds(graphics);
                var textSize = Size.Ceiling(textBounds.Size);
                var imageSize = Image != null ? Image.Size : Size.Empty;
                // Example: text 40 by 15 and image 32 by 32 give width max(32, 40+10)=50 and
                // height 10+32+10+15+15=82, which the minimum raises to 64 by 92.
                int width = Math.Max(imageSize.Width, textSize.Width + TextHorizontalMargin * 2);
                int height = TopContentMargin + imageSize.Height + ImageBottomMargin + textSize.Height + BottomContentMargin;
                return new Size(Math.Max(width, MinItemSize.Width), Math.Max(height, MinItemSize.Height));
            }

            protected override void OnCheckedChanged(EventArgs e)
            {
                // CheckOnClick toggles Checked on each click, so this switches the item between
                // the highlight colour and a transparent background.
                BackColor = Checked ? CheckedItemBackground : Color.Transparent;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // Without an owning strip there is no renderer to draw through.
                if (Owner == null)
                    return;
                ToolStripItemRenderEventArgs eventArgs = new ToolStripItemRenderEventArgs(e.Graphics, this);
                Owner.Renderer.DrawMenuItemBackground(eventArgs);

                // Example: with a 64 by 92 item and a 32-pixel image, the text box is X 5, Y 52,
                // width 54, height 92-15-10-32-10=25.
                int width = Width - TextHorizontalMargin * 2;
                int imageHeight = Image != null ? Image.Height : 0;
                Rectangle textRect = new Rectangle()
                {
                    X = TextHorizontalMargin,
                    Y = TopContentMargin + imageHeight + ImageBottomMargin,
                    Width = width,
                    Height = Height - BottomContentMargin - TopContentMargin - imageHeight - ImageBottomMargin
                };
                var textEventArgs = new ToolStripItemTextRenderEventArgs(e.Graphics, this, Text, textRect, ForeColor, Font, ToolStripItemTextFormatFlags);
                Owner.Renderer.DrawItemText(textEventArgs);

                if (Image != null)
                {
                    // The image is centred horizontally below the top margin. For example, a
                    // 32-pixel image in a 64-pixel item starts at X (64-32)/2=16.
                    Rectangle imageRect = new Rectangle()
                    {
                        X = (Width - Image.Width) / 2,
                        Y = TopContentMargin,
                        Width = Image.Width,
                        Height = Image.Height
                    };
                    var imageEventArgs = new ToolStripItemImageRenderEventArgs(e.Graphics, this, Image, imageRect);
                    Owner.Renderer.DrawItemImage(imageEventArgs);
                }
            }
        }
        #endregion
        #region Nested type: HorizontalToolStripRenderer

        private sealed class HorizontalToolStripRenderer : ToolStripProfessionalRenderer
        {
            #region Construction
            public HorizontalToolStripRenderer()
                : base(new HorizontalToolStripColorTable())
            {
            }
            #endregion

            #region Nested type: HorizontalToolStripColorTable

            private sealed class HorizontalToolStripColorTable : ProfessionalColorTable
            {
                /// <summary>
                /// These overrides set the hovered item's fill, hide item borders and set the
                /// drop-down's outer border colour.
                /// </summary>
                public override Color MenuItemSelected
                {
                    get { return Color.FromArgb(213, 225, 242); }
                }

                public override Color MenuItemBorder
                {
                    get { return Color.Transparent; }
                }

                public override Color MenuBorder
                {
                    get { return Color.FromArgb(198, 198, 198); }
                }
            }
            #endregion
        }
        #endregion
    }
}
