/*
 * Paints Windows Forms tool strips, menus and drop-downs with theme colors kept in one static
 * color table. The table starts with no overrides, so each color falls back to the
 * ProfessionalColorTable default until a ColorableElement from GetElements has its ApplyColor
 * delegate invoked. The render overrides read the table at paint time: item text by enabled state,
 * every arrow in one color, button backgrounds by selected, pressed or checked state, and check
 * images optionally passed through the InvertIcon delegate first. The table is static and the
 * renderer is a lazy singleton, so every tool strip drawn through Instance shares the same colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
    public class ColorableToolStrip : ToolStripProfessionalRenderer, IIconicControl, IColorableControl
    {
        /// <summary>
        /// Static and shared by every use of the renderer. It is created before the singleton and
        /// passed to the base constructor, so the base renderer's own drawing and the overrides
        /// below both read these colors.
        /// </summary>
        private static readonly ToolStripCustomColorTable _colorTable = new ToolStripCustomColorTable();
        /// <summary>
        /// Lazy&lt;T&gt; with only a factory uses thread-safe execution-and-publication mode, so
        /// the private constructor runs once even if Instance is first read from several threads.
        /// </summary>
        private static readonly Lazy<ColorableToolStrip> Lazy = new Lazy<ColorableToolStrip>(() => new ColorableToolStrip());

        public static ColorableToolStrip Instance => Lazy.Value;

        /// <summary>
        /// RoundedEdges = false makes the base renderer draw square corners instead of rounding the
        /// tool strip border.
        /// </summary>
        private ColorableToolStrip() : base(_colorTable) => RoundedEdges = false;

        /// <summary>
        /// Each call builds a new set of elements, but each element's delegate writes into the same
        /// static table. Applying a color through any returned element therefore changes every
        /// strip drawn by this renderer.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() => _colorTable.GetColors();

        /// <summary>
        /// The renderer has no nested colorable controls, so theming code walking children gets an
        /// empty sequence here.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Receives a copy of the check image and the background it will sit on, and returns the
        /// bitmap to draw. While null, check images are drawn unchanged.
        /// </summary>
        public Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // The color is set on the event args before the base call, and the base renderer draws
            // the text with e.TextColor. The defaults are ControlText and GrayText until an
            // element overrides them.
            e.TextColor = e.Item.Enabled
                ? _colorTable.ToolStripItemTextColor
                : _colorTable.ToolStripDisabledItemTextColor;
            base.OnRenderItemText(e);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Every arrow gets the same color whatever the item's state. The default is
            // SystemColors.ControlDark until the MenuItemArrow element sets it.
            e.ArrowColor = _colorTable.DropDownArrowColor;
            base.OnRenderArrow(e);
        }

        /// <summary>
        /// Plain and drop-down button backgrounds share one routine. Each passes its matching base
        /// method as the fallback for states the routine does not fill itself.
        /// </summary>
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) =>
            DrawButtonBackground(e, base.OnRenderButtonBackground);

        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e) =>
            DrawButtonBackground(e, base.OnRenderDropDownButtonBackground);

        /// <summary>
        /// Stores a state color on the item, then either defers to the base renderer or fills the
        /// item itself. Only the selected, not pressed, not checked case is drawn here.
        /// </summary>
        private static void DrawButtonBackground(ToolStripItemRenderEventArgs e, Action<ToolStripItemRenderEventArgs> renderDefault)
        {
            // Only ToolStripButton exposes Checked. Any other item, such as a drop-down button, is
            // treated as unchecked.
            bool isChecked = (e.Item as ToolStripButton)?.Checked ?? false;

            // The order sets priority: selected beats pressed, which beats checked. For example, a
            // checked button under the mouse is given the selected color, not the checked one. The
            // color is written to the item's BackColor, so it stays on the item after painting.
            if (e.Item.Selected)
            {
                e.Item.BackColor = _colorTable.ButtonSelectedGradientBegin;
            }
            else if (e.Item.Pressed)
            {
                e.Item.BackColor = _colorTable.ButtonPressedGradientBegin;
            }
            else if (isChecked)
            {
                e.Item.BackColor = _colorTable.ButtonCheckedGradientBegin;
            }
            else
            {
                // Idle items take the tool strip background, which is the color the ToolStrip
                // Background element sets.
                e.Item.BackColor = _colorTable.ToolStripGradientBegin;
            }

            // Any state except "selected only" goes to the base renderer. Hovering an unchecked
            // button takes the custom path below. Pressing it, or hovering a checked one, lets the
            // base draw its gradient and border.
            if (!e.Item.Selected || e.Item.Pressed || isChecked)
            {
                renderDefault(e);
                return;
            }

            // The rectangle is in item coordinates, starting at the origin and covering the whole
            // item. Because the base method is skipped here, no base border or gradient is drawn
            // for a hovered button, only this solid fill.
            var transparentRegion = new Rectangle(0, 0, e.Item.Size.Width, e.Item.Size.Height);
            // The brush is disposed when the block ends.
            using (var brush = new SolidBrush(_colorTable.ButtonSelectedGradientBegin))
            {
                e.Graphics.FillRectangle(brush, transparentRegion);
            }
        }

        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // The check image may be replaced by a recolored copy. New event args are built with
            // the same graphics, item and rectangle so the base renderer draws that image.
            var invertedImage = GetInvertedImage(e.Image, e.Item);
            var arg = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, invertedImage, e.ImageRectangle);
            base.OnRenderItemCheck(arg);
        }

        private Image GetInvertedImage(Image image, ToolStripItem item)
        {
            // With no delegate set, the original image is drawn unchanged.
            if (InvertIcon == null)
            {
                return image;
            }

            // A new Bitmap copy is passed, so the delegate never gets the item's own image object.
            // The background color depends on where the item sits: the drop-down background for
            // menu entries, the tool strip's middle gradient otherwise. ColorTable here is the
            // static custom table given to the base constructor.
            return InvertIcon(new Bitmap(image), item.IsOnDropDown ? ColorTable.ToolStripDropDownBackground : ColorTable.ToolStripGradientMiddle);
        }

        /// <summary>
        /// A ProfessionalColorTable whose overrides return a stored color if one was set, else the
        /// base default. Several properties often read one field, so setting that field flattens a
        /// whole gradient.
        /// </summary>
        private class ToolStripCustomColorTable : ProfessionalColorTable
        {
            /// <summary>
            /// Each field stays null, meaning use the base color, until its element's ApplyColor
            /// runs.
            /// </summary>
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
            private Color? _buttonPressedBorder;
            private Color? _overflowButtonGradient;
            private Color? _toolStripPanelGradient;
            private Color? _separatorDark;
            private Color? _separatorLight;
            private Color? _gripDark;
            private Color? _gripLight;

            public override Color ToolStripBorder => _toolStripBorder ?? base.ToolStripBorder;

            /// <summary>
            /// Begin, End and Middle all read _toolStripGradient. Once it is set, the strip
            /// background becomes a solid color instead of a gradient.
            /// </summary>
            public override Color ToolStripGradientBegin => _toolStripGradient ?? base.ToolStripGradientBegin;

            public override Color ToolStripGradientEnd => _toolStripGradient ?? base.ToolStripGradientEnd;

            public override Color ToolStripGradientMiddle => _toolStripGradient ?? base.ToolStripGradientMiddle;

            public override Color CheckBackground => _checkBackground ?? base.CheckBackground;

            public override Color CheckSelectedBackground => _checkSelectedBackground ?? base.CheckSelectedBackground;

            /// <summary>
            /// The image margin of drop-down menus follows the same rule: one field drives all
            /// three gradient stops.
            /// </summary>
            public override Color ImageMarginGradientBegin => _imageMarginGradient ?? base.ImageMarginGradientBegin;

            public override Color ImageMarginGradientEnd => _imageMarginGradient ?? base.ImageMarginGradientEnd;

            public override Color ImageMarginGradientMiddle => _imageMarginGradient ?? base.ImageMarginGradientMiddle;

            public override Color MenuItemSelected => _menuItemSelected ?? base.MenuItemSelected;

            public override Color ToolStripDropDownBackground =>
                _toolStripDropDownBackground ?? base.ToolStripDropDownBackground;

            /// <summary>
            /// Not part of ProfessionalColorTable. It and the two text colors below start from
            /// SystemColors values, not a null fallback, and are read only by this renderer's
            /// overrides.
            /// </summary>
            public Color DropDownArrowColor { get; private set; } = SystemColors.ControlDark;

            public override Color MenuItemSelectedGradientBegin =>
                _menuItemSelectedGradient ?? base.MenuItemSelectedGradientBegin;

            public override Color MenuItemSelectedGradientEnd =>
                _menuItemSelectedGradient ?? base.MenuItemSelectedGradientEnd;

            public override Color MenuItemPressedGradientBegin =>
                _menuItemPressedGradient ?? base.MenuItemPressedGradientBegin;

            public override Color MenuItemPressedGradientMiddle =>
                _menuItemPressedGradient ?? base.MenuItemPressedGradientMiddle;

            public override Color MenuItemPressedGradientEnd =>
                _menuItemPressedGradient ?? base.MenuItemPressedGradientEnd;

            public override Color MenuBorder => _menuBorder ?? base.MenuBorder;

            public override Color MenuItemBorder => _menuItemBorder ?? base.MenuItemBorder;

            /// <summary>
            /// The checked-button gradient reads _buttonSelected, which is set by the
            /// ToolStripButtonSelected Background element.
            /// </summary>
            public override Color ButtonCheckedGradientBegin =>
                _buttonSelected ?? base.ButtonCheckedGradientBegin;

            public override Color ButtonCheckedGradientEnd =>
                _buttonSelected ?? base.ButtonCheckedGradientEnd;

            public override Color ButtonCheckedGradientMiddle =>
                _buttonSelected ?? base.ButtonCheckedGradientMiddle;

            public override Color ButtonSelectedBorder => _buttonSelectedBorder ?? base.ButtonSelectedBorder;

            /// <summary>
            /// The pressed-button gradient reads _buttonHoverActive, set by the
            /// ToolStripButtonHoverActive element. DrawButtonBackground also puts its Begin value
            /// on a pressed item.
            /// </summary>
            public override Color ButtonPressedGradientBegin =>
                _buttonHoverActive ?? base.ButtonPressedGradientBegin;

            public override Color ButtonPressedGradientEnd =>
                _buttonHoverActive ?? base.ButtonPressedGradientEnd;

            public override Color ButtonPressedGradientMiddle =>
                _buttonHoverActive ?? base.ButtonPressedGradientMiddle;

            /// <summary>
            /// The selected-button gradient reads _buttonHoverInactive. DrawButtonBackground uses
            /// its Begin value both as a hovered item's BackColor and for the solid hover fill.
            /// </summary>
            public override Color ButtonSelectedGradientBegin =>
                _buttonHoverInactive ?? base.ButtonSelectedGradientBegin;

            public override Color ButtonSelectedGradientEnd =>
                _buttonHoverInactive ?? base.ButtonSelectedGradientEnd;

            public override Color ButtonSelectedGradientMiddle =>
                _buttonHoverInactive ?? base.ButtonSelectedGradientMiddle;

            /// <summary>
            /// Set by the ToolStripTextBoxSelected Border element, not by a button element.
            /// </summary>
            public override Color ButtonSelectedHighlightBorder =>
                _buttonSelectedHighlightBorder ?? base.ButtonSelectedHighlightBorder;

            public override Color ButtonPressedBorder => _buttonPressedBorder ?? base.ButtonPressedBorder;

            public override Color OverflowButtonGradientBegin => _overflowButtonGradient ?? base.OverflowButtonGradientBegin;

            public override Color OverflowButtonGradientEnd => _overflowButtonGradient ?? base.OverflowButtonGradientEnd;

            public override Color OverflowButtonGradientMiddle => _overflowButtonGradient ?? base.OverflowButtonGradientMiddle;

            public override Color ToolStripPanelGradientBegin => _toolStripPanelGradient ?? base.ToolStripPanelGradientBegin;

            public override Color ToolStripPanelGradientEnd => _toolStripPanelGradient ?? base.ToolStripPanelGradientEnd;

            /// <summary>
            /// Separator colors come from one control type: its Background element sets the dark
            /// line and its Text element sets the light line.
            /// </summary>
            public override Color SeparatorDark => _separatorDark ?? base.SeparatorDark;

            public override Color SeparatorLight => _separatorLight ?? base.SeparatorLight;

            /// <summary>
            /// The grip follows the same pairing as the separator: Background sets the dark color
            /// and Text sets the light one.
            /// </summary>
            public override Color GripDark => _gripDark ?? base.GripDark;

            public override Color GripLight => _gripLight ?? base.GripLight;

            /// <summary>
            /// Used by OnRenderItemText for enabled items. The disabled color below is used when
            /// the item's Enabled is false.
            /// </summary>
            public Color ToolStripItemTextColor { get; private set; } = SystemColors.ControlText;

            public Color ToolStripDisabledItemTextColor { get; private set; } = SystemColors.GrayText;

            /// <summary>
            /// Builds a new array on each call. Each element pairs a ControlType and ElementType
            /// with a closure that writes into this table instance, so the theming caller decides
            /// which color goes where.
            /// </summary>
            public IEnumerable<ColorableElement> GetColors() =>
                new[]
                {
                    new ColorableElement
                    {
                        // The one color set here feeds ToolStripGradientBegin, Middle and End.
                        // DrawButtonBackground also gives it to idle buttons as their BackColor.
                        ControlType = ControlType.ToolStrip,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStrip,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _toolStripBorder = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripDropDownChecked,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _checkBackground = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripDropDownCheckedSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _checkSelectedBackground = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripDropDownImageMargin,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _imageMarginGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripDropDownSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemSelected = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripDropDown,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripDropDownBackground = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.MenuItemArrow,
                        ElementType = ElementType.Background,
                        ApplyColor = color => DropDownArrowColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.MenuItemSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemSelectedGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.MenuItemPressed,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _menuItemPressedGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.Menu,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _menuBorder = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripMenuItem,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _menuItemBorder = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripButtonSelected,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonSelected = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripButtonSelected,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _buttonSelectedBorder = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripButtonHoverActive,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonHoverActive = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripButtonHoverInactive,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _buttonHoverInactive = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripTextBoxSelected,
                        ElementType = ElementType.Border,
                        ApplyColor = color => _buttonSelectedHighlightBorder = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripPanelOverflowButton,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _overflowButtonGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripPanel,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _toolStripPanelGradient = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripSeparator,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _separatorDark = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripSeparator,
                        ElementType = ElementType.Text,
                        ApplyColor = color => _separatorLight = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripGrip,
                        ElementType = ElementType.Background,
                        ApplyColor = color => _gripDark = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripGrip,
                        ElementType = ElementType.Text,
                        ApplyColor = color => _gripLight = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripItem,
                        ElementType = ElementType.Text,
                        ApplyColor = color => ToolStripItemTextColor = color
                    },
                    new ColorableElement
                    {
                        ControlType = ControlType.ToolStripItemDisabled,
                        ElementType = ElementType.Text,
                        ApplyColor = color => ToolStripDisabledItemTextColor = color
                    }
                };
        }
    }
}
