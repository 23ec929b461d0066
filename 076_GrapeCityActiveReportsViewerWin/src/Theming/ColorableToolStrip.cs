/*
 * Paints WinForms tool strips and menus with themeable colors: one shared renderer draws the items
 * and reads every color from a single static ProfessionalColorTable subclass. GetElements hands
 * out that table's entries, each pairing a control and element type with an ApplyColor callback
 * that stores a color in the table. Until a color is applied, each overridden property falls back
 * to the base professional color. Because the table is static and the renderer is a lazy
 * singleton, applied colors reach every strip that uses Instance. The render overrides customise
 * button backgrounds, item text, arrows, selected menu item borders and check images, and skip the
 * strip border.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
    /// <summary>
    /// Renderer and color source in one object. The render overrides read colors straight from the
    /// static table, and the base renderer reads the same table through ColorTable, so a color
    /// applied through GetElements shows up on whichever strips are repainted next.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ColorableToolStrip : ToolStripProfessionalRenderer, IIconicControl, IColorableControl
    {
        /// <summary>
        /// Passed to the base constructor, so the base ColorTable property and the direct reads
        /// below refer to this same shared object.
        /// </summary>
        private static readonly ToolStripCustomColorTable _colorTable = new ToolStripCustomColorTable();
        /// <summary>
        /// Lazy uses its default thread-safe mode, so the private constructor runs once even if
        /// several threads read Instance at first use.
        /// </summary>
        private static readonly Lazy<ColorableToolStrip> Lazy = new Lazy<ColorableToolStrip>(() => new ColorableToolStrip());

        public static ColorableToolStrip Instance => Lazy.Value;

        /// <summary>
        /// Private so that Instance is the only way to get a renderer, keeping every strip on the
        /// one shared table.
        /// </summary>
        private ColorableToolStrip() : base(_colorTable)
        {
            // Draws square corners instead of the professional renderer's rounded strip corners.
            RoundedEdges = false;
        }

        /// <summary>
        /// Each call builds fresh element objects, but their ApplyColor callbacks all write into
        /// the single static table. Applying a color does not repaint anything here; strips pick it
        /// up on their next paint.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
        {
            return _colorTable.GetColors();
        }

        public System.Collections.Generic.IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// When set, it is called with a copy of a check image and the background behind it, and
        /// its result is drawn instead. When null, images are drawn unchanged.
        /// </summary>
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// Left empty so the base border drawing never runs, and no outline is painted around
        /// strips drawn by this renderer.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Disabled items always get the disabled color, whether selected or not. Enabled items
            // switch between the selected and normal text color by hover state.
            if (e.Item.Enabled)
            {
                e.TextColor = e.Item.Selected ? _colorTable.SelectedToolStripItemTextColor : _colorTable.ToolStripItemTextColor;
            }
            else
            {
                e.TextColor = _colorTable.ToolStripDisabledItemTextColor;
            }

            // The base call draws the text with the TextColor chosen above.
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Defaults to SystemColors.ControlDark until a MenuItemArrow color is applied.
            e.ArrowColor = _colorTable.DropDownArrowColor;
            base.OnRenderArrow(e);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // The base fill runs first so the border drawn next sits on top of the selection
            // highlight instead of being covered by it.
            base.OnRenderMenuItemBackground(e); 
            RenderItemBorder(e);
        }

        /// <summary>
        /// Only selected items get an outline, using the enabled or disabled color by item state.
        /// For a 100×22 item the outline runs from (2,0) to (98,21). Columns 0–1 and 99 stay
        /// unpainted, and the top and bottom rows are touched.
        /// </summary>
        private void RenderItemBorder(ToolStripItemRenderEventArgs e)
        {
            if (e.Item.Selected)
            {
                var borderColor = e.Item.Enabled ? _colorTable.ToolStripMenuItemBorderColorEnabled 
                    : _colorTable.ToolStripMenuItemBorderColorDisabled;
                // Both border fields start as null, so no outline is drawn until the matching
                // element's color has been applied.
                if (!borderColor.HasValue)
                    return;
                using var p = new Pen(borderColor.Value, 1);
                var rectangle = new Rectangle(2, 0, e.Item.Width - 4, e.Item.Height - 1);
                e.Graphics.DrawRectangle(p, rectangle);
            }                      
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // Plain and drop-down buttons share one routine. Each passes its own base method so
            // that the routine can fall back to the standard drawing for that kind of button.
            DrawButtonBackground(e, base.OnRenderButtonBackground);
        }
        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            DrawButtonBackground(e, base.OnRenderDropDownButtonBackground);
        }

        /// <summary>
        /// First sets the item's BackColor by priority: selected, then pressed, then checked, then
        /// the strip background. A selected item that is neither pressed nor checked gets a flat
        /// fill and the base drawing is skipped. Every other state is painted by the base renderer
        /// from the table's gradients.
        /// </summary>
        private static void DrawButtonBackground(ToolStripItemRenderEventArgs e, Action<ToolStripItemRenderEventArgs> raiseBaseRenderEvent)
        {
            // Only ToolStripButton has a Checked state. Any other item, such as a drop-down
            // button, counts as unchecked.
            var isChecked = (e.Item as ToolStripButton)?.Checked ?? false;
            if (e.Item.Selected)
            {
                e.Item.BackColor = _colorTable.ButtonSelectedGradientBegin;
            }
            else if(e.Item.Pressed)
            {
                e.Item.BackColor = _colorTable.ButtonPressedGradientBegin;
            }
            else if (isChecked)
            {
                e.Item.BackColor = _colorTable.ButtonCheckedGradientBegin;
            }
            else
            {
                e.Item.BackColor = _colorTable.ToolStripGradientBegin;
            }

            if ((e.Item.Selected && !e.Item.Pressed) && !isChecked)
            {
                // Covers the whole item in its own coordinates with one flat color. The base
                // gradient and the selected border are not drawn for a plain hover.
                var rc = new Rectangle(0, 0, e.Item.Size.Width, e.Item.Size.Height);
                using var p = new SolidBrush(_colorTable.ButtonSelectedGradientBegin);
                e.Graphics.FillRectangle(p, rc);
                return;
            }

            // Reached for pressed, checked or idle items. The base draws them with the table's
            // pressed, checked or strip gradients.
            raiseBaseRenderEvent(e);
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // A new args object is built with the same graphics, item and rectangle, so only the
            // check image differs from what the base would draw.
            var image = GetInvertedImage(e.Image, e.Item);
            var imageEventArgs = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, image, e.ImageRectangle);
            base.OnRenderItemCheck(imageEventArgs);
        }

        /// <summary>
        /// Returns the original image when no InvertIcon is set. Otherwise the callback gets a new
        /// Bitmap copy of the image plus the color the image will sit on.
        /// </summary>
        private Image GetInvertedImage(Image image, ToolStripItem item)
        {
            if (InvertIcon == null)
                return image;
            // Items on a drop-down sit on the drop-down background; items on the strip itself sit
            // on the strip's middle gradient color. Both come from the shared table, so they
            // reflect any applied color.
            return InvertIcon(new Bitmap(image), item.IsOnDropDown ? ColorTable.ToolStripDropDownBackground : ColorTable.ToolStripGradientMiddle);
        }

        /// <summary>
        /// Each nullable field holds an applied color, and each override returns that field or,
        /// while it is null, the base professional color. One field often backs a whole gradient.
        /// For example, _toolStripGradient feeds Begin, Middle and End, so an applied strip
        /// background paints as a single flat color.
        /// </summary>
        class ToolStripCustomColorTable : ProfessionalColorTable
        {
            /// <summary>
            /// Extra colors the base table lacks. The renderer reads them directly. They start at
            /// system colors and change only through the GetColors callbacks.
            /// </summary>
            public Color DropDownArrowColor { get; private set; } = SystemColors.ControlDark;
            public Color ToolStripItemTextColor { get; private set; } = SystemColors.ControlText;
            public Color SelectedToolStripItemTextColor { get; private set; } = SystemColors.ControlText;
            public Color ToolStripDisabledItemTextColor { get; private set; } = SystemColors.GrayText;

            /// <summary>
            /// Null until a ToolStrip Border color is applied.
            /// </summary>
            public override Color ToolStripBorder => _toolStripBorder ?? base.ToolStripBorder;


            /// <summary>
            /// Begin, End and Middle share _toolStripGradient. DrawButtonBackground also uses this
            /// value as the idle button BackColor.
            /// </summary>
            public override Color ToolStripGradientBegin => _toolStripGradient ?? base.ToolStripGradientBegin;


            public override Color ToolStripGradientEnd => _toolStripGradient ?? base.ToolStripGradientEnd;


            public override Color ToolStripGradientMiddle => _toolStripGradient ?? base.ToolStripGradientMiddle;


            /// <summary>
            /// Background behind checked drop-down items, with a separate field for the selected
            /// checked case.
            /// </summary>
            public override Color CheckBackground => _checkBackground ?? base.CheckBackground;


            public override Color CheckSelectedBackground => _checkSelectedBackground ?? base.CheckSelectedBackground;


            /// <summary>
            /// The image margin gradient collapses to one color in the same way as the strip
            /// gradient.
            /// </summary>
            public override Color ImageMarginGradientBegin => _imageMarginGradient ?? base.ImageMarginGradientBegin;


            public override Color ImageMarginGradientEnd => _imageMarginGradient ?? base.ImageMarginGradientEnd;


            public override Color ImageMarginGradientMiddle => _imageMarginGradient ?? base.ImageMarginGradientMiddle;


            /// <summary>
            /// Comes from the ToolStripDropDownSelected background entry, not from the
            /// MenuItemSelected entry, which sets the gradient below.
            /// </summary>
            public override Color MenuItemSelected => _menuItemSelected ?? base.MenuItemSelected;


            public override Color ToolStripDropDownBackground => _toolStripDropDownBackground ?? base.ToolStripDropDownBackground;


            /// <summary>
            /// Begin and End share one color, as do the three pressed steps below.
            /// </summary>
            public override Color MenuItemSelectedGradientBegin => _menuItemSelectedGradient ?? base.MenuItemSelectedGradientBegin;


            public override Color MenuItemSelectedGradientEnd => _menuItemSelectedGradient ?? base.MenuItemSelectedGradientEnd;


            public override Color MenuItemPressedGradientBegin => _menuItemPressedGradient ?? base.MenuItemPressedGradientBegin;


            public override Color MenuItemPressedGradientMiddle => _menuItemPressedGradient ?? base.MenuItemPressedGradientMiddle;


            public override Color MenuItemPressedGradientEnd => _menuItemPressedGradient ?? base.MenuItemPressedGradientEnd;


            /// <summary>
            /// Comes from the Menu Border entry.
            /// </summary>
            public override Color MenuBorder => _menuBorder ?? base.MenuBorder;

            /// <summary>
            /// Public nullable fields with no base fallback. Null leaves RenderItemBorder drawing
            /// nothing for that state.
            /// </summary>
            public Color? ToolStripMenuItemBorderColorDisabled = null;
            public Color? ToolStripMenuItemBorderColorEnabled = null;

            /// <summary>
            /// Comes from the ToolStripMenuItem Border entry, unlike the two fields above.
            /// </summary>
            public override Color MenuItemBorder => _menuItemBorder ?? base.MenuItemBorder;

            /// <summary>
            /// The checked button gradient reuses the ToolStripButtonSelected background color.
            /// DrawButtonBackground also uses it as the checked BackColor.
            /// </summary>
            public override Color ButtonCheckedGradientBegin => _buttonSelected ?? base.ButtonCheckedGradientBegin;


            public override Color ButtonCheckedGradientEnd => _buttonSelected ?? base.ButtonCheckedGradientEnd;


            public override Color ButtonCheckedGradientMiddle => _buttonSelected ?? base.ButtonCheckedGradientMiddle;


            /// <summary>
            /// Comes from the ToolStripButtonSelected Border entry.
            /// </summary>
            public override Color ButtonSelectedBorder => _buttonSelectedBorder ?? base.ButtonSelectedBorder;


            /// <summary>
            /// Pressed buttons use the HoverActive color.
            /// </summary>
            public override Color ButtonPressedGradientBegin => _buttonHoverActive ?? base.ButtonPressedGradientBegin;

            public override Color ButtonPressedGradientEnd => _buttonHoverActive ?? base.ButtonPressedGradientEnd;

            public override Color ButtonPressedGradientMiddle => _buttonHoverActive ?? base.ButtonPressedGradientMiddle;

            /// <summary>
            /// Selected buttons use the HoverInactive color. DrawButtonBackground fills plain
            /// hovered buttons with this Begin value.
            /// </summary>
            public override Color ButtonSelectedGradientBegin => _buttonHoverInactive ?? base.ButtonSelectedGradientBegin;

            public override Color ButtonSelectedGradientEnd => _buttonHoverInactive ?? base.ButtonSelectedGradientEnd;

            public override Color ButtonSelectedGradientMiddle => _buttonHoverInactive ?? base.ButtonSelectedGradientMiddle;

            /// <summary>
            /// Comes from the ToolStripTextBoxSelected Border entry.
            /// </summary>
            public override Color ButtonSelectedHighlightBorder => _buttonSelectedHighlightBorder ?? base.ButtonSelectedHighlightBorder;

            /// <summary>
            /// No element sets a field for this, so it always returns the base color.
            /// </summary>
            public override Color ButtonPressedBorder => base.ButtonPressedBorder;

            /// <summary>
            /// The overflow button gradient collapses to one color.
            /// </summary>
            public override Color OverflowButtonGradientBegin => _overflowButtonGradient ?? base.OverflowButtonGradientBegin;

            public override Color OverflowButtonGradientEnd => _overflowButtonGradient ?? base.OverflowButtonGradientEnd;

            public override Color OverflowButtonGradientMiddle => _overflowButtonGradient ?? base.OverflowButtonGradientMiddle;

            /// <summary>
            /// The panel gradient collapses to one color.
            /// </summary>
            public override Color ToolStripPanelGradientBegin => _toolStripPanelGradient ?? base.ToolStripPanelGradientBegin;

            public override Color ToolStripPanelGradientEnd => _toolStripPanelGradient ?? base.ToolStripPanelGradientEnd;

            /// <summary>
            /// Separator and grip pairs come from two entries each: Background sets the dark color
            /// and Text sets the light color.
            /// </summary>
            public override Color SeparatorDark => _separatorDark ?? base.SeparatorDark;

            public override Color SeparatorLight => _separatorLight ?? base.SeparatorLight;
            public override Color GripDark => _gripDark ?? base.GripDark;

            public override Color GripLight => _gripLight ?? base.GripLight;

            private Color? _toolStripBorder;
            private Color? _toolStripGradient;
            private Color? _checkBackground;
            private Color? _checkSelectedBackground;
            private Color? _imageMarginGradient;
            private Color? _menuItemSelected;
            private Color? _toolStripDropDownBackground;
            private Color? _menuItemSelectedGradient;
            private Color? _menuItemPressedGradient;
            private Color? _menuBorder;
            private Color? _menuItemBorder;
            private Color? _buttonSelected;
            private Color? _buttonSelectedBorder;
            private Color? _buttonHoverActive;
            private Color? _buttonHoverInactive;
            private Color? _buttonSelectedHighlightBorder;
            private Color? _overflowButtonGradient;
            private Color? _toolStripPanelGradient;
            private Color? _separatorDark;
            private Color? _separatorLight;
            private Color? _gripDark;
            private Color? _gripLight;

            /// <summary>
            /// Keeps the RGB channels and forces full opacity, so ARGB (128, 10, 20, 30) becomes
            /// (255, 10, 20, 30). The background entries below pass through this. The border,
            /// separator-light, grip and text colors keep whatever alpha they were given.
            /// </summary>
            private Color GetNoAlphaColor(Color color)
            {
                return Color.FromArgb(255, color);
            }

            /// <summary>
            /// Each entry captures this table instance, so calling ApplyColor changes the shared
            /// colors for every strip using the renderer. Two entries, ToolStripItem Text and
            /// ToolStripDropDown Text, both write ToolStripItemTextColor, so whichever is applied
            /// last sets the text color for strip items and drop-down items alike.
            /// </summary>
            public System.Collections.Generic.IEnumerable<ColorableElement> GetColors()
            {
                return new[]
                {
                    new ColorableElement()
                    {
                        // Applied as is, without forcing opacity. It becomes the Begin, Middle and
                        // End of the strip gradient.
                        ControlType = ControlType.ToolStrip,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripGradient = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStrip,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _toolStripBorder = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDownChecked,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _checkBackground = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDownCheckedSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _checkSelectedBackground = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDownImageMargin,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _imageMarginGradient = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDownSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemSelected = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDown,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripDropDownBackground = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.MenuItemArrow,
                        ElementType = ElementType.Background,
                        ApplyColor = color => DropDownArrowColor = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.MenuItemSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemSelectedGradient = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.MenuItemPressed,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemPressedGradient = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.Menu,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _menuBorder = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripItemDisabled,
                        ElementType = ElementType.Border,
                        ApplyColor = color => ToolStripMenuItemBorderColorDisabled = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.MenuItemSelected,
                        ElementType = ElementType.Border,
                        ApplyColor = color => ToolStripMenuItemBorderColorEnabled = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripMenuItem,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _menuItemBorder = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripButtonSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonSelected = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripButtonSelected,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _buttonSelectedBorder = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripButtonHoverActive,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonHoverActive = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripButtonHoverInactive,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonHoverInactive = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripTextBoxSelected,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _buttonSelectedHighlightBorder = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripPanelOverflowButton,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _overflowButtonGradient = GetNoAlphaColor(color),
                    },
                  
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripPanel,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripPanelGradient = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripSeparator,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _separatorDark = GetNoAlphaColor(color),
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripSeparator,
                        ElementType = ElementType.Text,
                        ApplyColor = color => _separatorLight = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripGrip,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _gripDark = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripGrip,
                        ElementType = ElementType.Text,
                        ApplyColor = color => _gripLight = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripItem,
                        ElementType = ElementType.Text,
                        ApplyColor = color => ToolStripItemTextColor = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripItemDisabled,
                        ElementType = ElementType.Text,
                        ApplyColor = color => ToolStripDisabledItemTextColor = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDown,
                        ElementType = ElementType.Text,
                        ApplyColor = color => ToolStripItemTextColor = color,
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.ToolStripDropDownSelected,
                        ElementType = ElementType.Text,
                        ApplyColor = color => SelectedToolStripItemTextColor = color,
                    },
                };
            }
        }
    }
}
