/*
 * Maps a pair of ControlType and ElementType values to a fixed System.Drawing color for the
 * designer's theme. GetColor is the only public entry point. It switches on the control kind and
 * passes the element to one private method per control, which switches again on the element and
 * returns a constant. The palette lives in static readonly fields that are built once when the
 * type loads, so results depend only on the two arguments and there is no mutable state to
 * coordinate. An unlisted control yields null, but a listed control asked for an element it has no
 * case for throws ArgumentOutOfRangeException, so callers must handle both outcomes.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

#pragma warning disable SA1101 // Prefix local calls with this
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Holds only readonly color fields and pure lookup methods, so no call order or initialization
    /// step is required before GetColor.
    /// </summary>
    internal static class ThemeColorResolver
    {
        /// <summary>
        /// Color.FromArgb with three components sets alpha to 255, so every palette field built
        /// this way is fully opaque. This 241 gray is lighter than System.Drawing's own
        /// Color.LightGray (211,211,211), and members that write Color.LightGray with the type
        /// prefix get that named color instead of this field.
        /// </summary>
        private static readonly Color LightGray = Color.FromArgb(241, 241, 241);
        /// <summary>
        /// Gray and DesignerSurfaceGray hold the same 224,224,224 value as separate fields.
        /// Changing one does not move members that read the other. Gray feeds combo hover, button
        /// fill and disabled text, checked list items, the tool-strip panel, selected tabs and the
        /// viewer.
        /// </summary>
        private static readonly Color Gray = Color.FromArgb(224, 224, 224);
        /// <summary>
        /// The field named DarkGray is 200,200,200, noticeably lighter than System.Drawing's
        /// Color.DarkGray (169,169,169). Members that write Color.DarkGray with the type prefix
        /// bypass this field, so editing it does not affect them.
        /// </summary>
        private static readonly Color DarkGray = Color.FromArgb(200, 200, 200);
        /// <summary>
        /// Read only by the ruler's Shadow element. Its value of 210 sits between DarkGray (200)
        /// and Gray (224).
        /// </summary>
        private static readonly Color ControlBoundsGrey = Color.FromArgb(210, 210, 210);
        /// <summary>
        /// Read by the designer surface fill, the page designer panel fill and the ruler outer
        /// fill, so those three can be retuned together without touching control fills that use
        /// Gray.
        /// </summary>
        private static readonly Color DesignerSurfaceGray = Color.FromArgb(224, 224, 224);
        private static readonly Color CaptionBlue = Color.FromArgb(51, 102, 153);
        /// <summary>
        /// WrongBackColor and WrongTextColor are read only by the disabled tab button mapping.
        /// </summary>
        private static readonly Color WrongBackColor = Color.Red;
        private static readonly Color WrongTextColor = Color.DarkRed;

        /// <summary>
        /// Returns null for any ControlType without a case below. For a listed control, the element
        /// must be one that control's method handles, otherwise ArgumentOutOfRangeException
        /// propagates out of this call instead of null. Example: GetColor(ControlType.Menu,
        /// ElementType.Border) returns Color.Blue, while GetColor(ControlType.Menu,
        /// ElementType.Background) throws. The private methods return a non-nullable Color, which
        /// is lifted to Color? on return.
        /// </summary>
        public static Color? GetColor(ControlType control, ElementType element)
        {
            // Each case forwards element unchanged to exactly one helper. Because enum case labels
            // are distinct, the order of the cases has no effect on which helper runs.
            switch (control)
            {
                case ControlType.Viewer:
                    return GetViewerColor(element);
                case ControlType.CheckBox:
                    return GetCheckBoxColor(element);
                case ControlType.CheckBoxDisabled:
                    return GetCheckBoxDisabledColor(element);
                case ControlType.ComboBox:
                    return GetComboBoxColor(element);
                case ControlType.ComboBoxDisabled:
                    return GetComboBoxDisabledColor(element);
                case ControlType.ComboBoxItem:
                    return GetComboBoxItemColor(element);
                case ControlType.ComboBoxItemHover:
                    return GetComboBoxItemHoverColor(element);
                case ControlType.DateTimePicker:
                    return GetDateTimePickerColor(element);
                case ControlType.DateTimePickerCalendarTitle:
                    return GetDateTimePickerCalendarTitleColor(element);
                case ControlType.DesignerSurface:
                    return GetDesignerSurfaceColor(element);
                case ControlType.Panel:
                    return GetPanelColor(element);
                case ControlType.Ruler:
                    return GetRulerColor(element);
                case ControlType.RulerInner:
                    return GetRulerInnerColor(element);
                case ControlType.RulerOuter:
                    return GetRulerOuterColor(element);
                case ControlType.ActiveCaption:
                    return GetActiveCaptionColor(element);
                case ControlType.Button:
                    return GetButtonColor(element);
                case ControlType.ButtonChecked:
                    return GetButtonCheckedColor(element);
                case ControlType.ButtonDisabled:
                    return GetButtonDisabledColor(element);
                case ControlType.ButtonHover:
                    return GetButtonHoverColor(element);
                case ControlType.ButtonPressed:
                    return GetButtonPressedColor(element);
                case ControlType.ListBox:
                    return GetListBoxColor(element);
                case ControlType.ListBoxItem:
                    return GetListBoxItemColor(element);
                case ControlType.ListBoxItemChecked:
                    return GetListBoxItemCheckedColor(element);
                case ControlType.TextBox:
                    return GetTextBoxColor(element);
                case ControlType.TextBoxDisabled:
                    return GetTextBoxDisabledColor(element);
                case ControlType.TreeView:
                    return GetTreeViewColor(element);
                case ControlType.PageDesignerPanel:
                    return GetPageDesignerPanelColor(element);
                case ControlType.PageThumbnail:
                    return GetPageThumbnailColor(element);
                case ControlType.PageThumbnailSelected:
                    return GetPageThumbnailSelectedColor(element);
                case ControlType.Menu:
                    return GetMenuColor(element);
                case ControlType.MenuItemArrow:
                    return GetMenuItemArrowColor(element);
                case ControlType.MenuItemPressed:
                    return GetMenuItemPressedColor(element);
                case ControlType.MenuItemSelected:
                    return GetMenuItemSelectedColor(element);
                case ControlType.ToolStrip:
                    return GetToolStripColor(element);
                case ControlType.ToolStripButtonHoverActive:
                    return GetToolStripButtonHoverActiveColor(element);
                case ControlType.ToolStripButtonHoverInactive:
                    return GetToolStripButtonHoverInactiveColor(element);
                case ControlType.ToolStripButtonSelected:
                    return GetToolStripButtonSelectedColor(element);
                case ControlType.ToolStripDropDown:
                    return GetToolStripDropDownColor(element);
                case ControlType.ToolStripDropDownChecked:
                    return GetToolStripDropDownCheckedColor(element);
                case ControlType.ToolStripDropDownCheckedSelected:
                    return GetToolStripDropDownCheckedSelectedColor(element);
                case ControlType.ToolStripDropDownDisabled:
                    return GetToolStripDropDownDisabledColor(element);
                case ControlType.ToolStripDropDownImageMargin:
                    return GetToolStripDropDownImageMarginColor(element);
                case ControlType.ToolStripDropDownSelected:
                    return GetToolStripDropDownSelectedColor(element);
                case ControlType.ToolStripGrip:
                    return GetToolStripGripColor(element);
                case ControlType.ToolStripItem:
                    return GetToolStripItemColor(element);
                case ControlType.ToolStripItemDisabled:
                    return GetToolStripItemDisabledColor(element);
                case ControlType.ToolStripMenuItem:
                    return GetToolStripMenuItemColor(element);
                case ControlType.ToolStripPanel:
                    return GetToolStripPanelColor(element);
                case ControlType.ToolStripPanelOverflowButton:
                    return GetToolStripPanelOverflowButtonColor(element);
                case ControlType.ToolStripSeparator:
                    return GetToolStripSeparatorColor(element);
                case ControlType.ToolStripTextBox:
                    return GetToolStripTextBoxColor(element);
                case ControlType.ToolStripTextBoxSelected:
                    return GetToolStripTextBoxSelectedColor(element);
                case ControlType.TabButton:
                    return GetTabButtonColor(element);
                case ControlType.TabButtonDisabled:
                    return GetTabButtonDisabledColor(element);
                case ControlType.TabButtonHover:
                    return GetTabButtonHoverColor(element);
                case ControlType.TabButtonSelected:
                    return GetTabButtonSelectedColor(element);
                case ControlType.TabControl:
                    return GetTabControlColor(element);
                case ControlType.TabControlHover:
                    return GetTabControlHoverColor(element);
                case ControlType.TabControlSelected:
                    return GetTabControlSelectedColor(element);
                // Returning null here rather than throwing lets a caller tell an unlisted control
                // apart from a listed control asked for an unlisted element, which throws inside
                // the helper.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles Background, Text and Border only. The 160,160,160 border is an inline literal
        /// darker than every palette field, and no other member shares it.
        /// </summary>
        private static Color GetDesignerSurfaceColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.FromArgb(160, 160, 160);
                // The exception carries the parameter name and the offending value, which is how a
                // caller learns which element was not mapped. Every per-control method below ends
                // with this same default.
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Background and Border both return LightGray, so the border is drawn in the same color as
        /// the fill.
        /// </summary>
        private static Color GetPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Matches GetDesignerSurfaceColor for Background and Text, but its border is LightGray
        /// rather than the 160 literal, so the two surfaces differ only in their border.
        /// </summary>
        private static Color GetPageDesignerPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Text is mapped. Asking for a check box Background or Border throws rather than
        /// returning null.
        /// </summary>
        private static Color GetCheckBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The disabled check box differs from the enabled one only in text color, which here is
        /// the DarkGray field (200) instead of black.
        /// </summary>
        private static Color GetCheckBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The 100,100,100 border literal is the darkest gray in the file, darker than the 160
        /// designer-surface border.
        /// </summary>
        private static Color GetComboBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.FromArgb(100, 100, 100);
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The disabled combo keeps black text. It shows its state through a LightGray (241) fill
        /// and a lighter DarkGray (200) border in place of the 100 border.
        /// </summary>
        private static Color GetComboBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border equals Background (white), so an item that is not hovered shows no outline
        /// against its own fill.
        /// </summary>
        private static Color GetComboBoxItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.White;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Hover moves the fill and the border to Gray (224) together, so the item still has no
        /// visible edge against its fill.
        /// </summary>
        private static Color GetComboBoxItemHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Gray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// This is the only control with a Shadow case. Shadow requests for any other control
        /// throw.
        /// </summary>
        private static Color GetRulerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
                case ElementType.Shadow: return ControlBoundsGrey;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background is mapped. It shares LightGray with the ruler's own fill.
        /// </summary>
        private static Color GetRulerInnerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Background matches the designer surface fill (224) and Border matches the ruler fill
        /// (241).
        /// </summary>
        private static Color GetRulerOuterColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray;
                case ElementType.Border: return LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The caption fill is the DarkGray field (200). No Border case exists, so border requests
        /// throw.
        /// </summary>
        private static Color GetActiveCaptionColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The base button has a Gray (224) fill, black text and a DarkGray (200) border.
        /// </summary>
        private static Color GetButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The checked and pressed states map Background and Border but not Text. A caller asking
        /// for their text color gets ArgumentOutOfRangeException.
        /// </summary>
        private static Color GetButtonCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Text uses Gray (224), only 17 steps from the LightGray (241) fill, so disabled labels
        /// have low contrast with their background.
        /// </summary>
        private static Color GetButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Gray;
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Hover maps Background only, so Text and Border requests for this state throw.
        /// </summary>
        private static Color GetButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same two-element mapping and the same colors as the checked state.
        /// </summary>
        private static Color GetButtonPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background and Text are mapped. The list box itself has no Border case, unlike its
        /// items.
        /// </summary>
        private static Color GetListBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border is Color.Transparent, whose alpha is 0, so a border drawn with it leaves nothing
        /// visible. Combo-box items use a white border instead.
        /// </summary>
        private static Color GetListBoxItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Transparent;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Differs from an unchecked item only in its Gray (224) fill. Text stays black and the
        /// border stays transparent.
        /// </summary>
        private static Color GetListBoxItemCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Transparent;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Enabled and disabled text boxes share the white fill and black text. Only the border
        /// changes between the two states.
        /// </summary>
        private static Color GetTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Color.LightGray here is qualified with Color, so it is System.Drawing's named color
        /// (211,211,211), not this class's 241 LightGray field.
        /// </summary>
        private static Color GetTextBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background and Text are mapped. The tree fill matches the panel's LightGray.
        /// </summary>
        private static Color GetTreeViewColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border equals Background (LightGray), the same mapping the panel uses.
        /// </summary>
        private static Color GetPageThumbnailColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Selection darkens the fill to the DarkGray field (200) and has no Border case. A border
        /// request for a selected thumbnail throws, while the same request for an unselected one
        /// succeeds.
        /// </summary>
        private static Color GetPageThumbnailSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same white fill and black text as the combo box, but its border is the DarkGray
        /// field (200) rather than the 100 literal.
        /// </summary>
        private static Color GetDateTimePickerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The title band fill is the DarkGray field, the same value the active caption uses.
        /// </summary>
        private static Color GetDateTimePickerCalendarTitleColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps Background and Border only. Its border is Color.BlueViolet, the only use of that
        /// color in the file.
        /// </summary>
        private static Color GetToolStripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.BlueViolet;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Border is mapped, to Color.Blue. Background and Text requests for the menu throw.
        /// </summary>
        private static Color GetMenuColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.Blue;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The arrow, pressed and selected menu item states each map only Background.
        /// </summary>
        private static Color GetMenuItemArrowColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps only Background, the same single element as the arrow and selected states.
        /// </summary>
        private static Color GetMenuItemPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps only Background. Text and Border requests throw, as for the other menu item states.
        /// </summary>
        private static Color GetMenuItemSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The active and inactive hover states return the same Background color, so this resolver
        /// draws no difference between them.
        /// </summary>
        private static Color GetToolStripButtonHoverActiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Same single mapping as the active hover state.
        /// </summary>
        private static Color GetToolStripButtonHoverInactiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Adds a Border case that the two hover states lack.
        /// </summary>
        private static Color GetToolStripButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// This is the only tool-strip drop-down state that maps all three of Background, Text and
        /// Border.
        /// </summary>
        private static Color GetToolStripDropDownColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The checked and checked-selected drop-down states map only Background.
        /// </summary>
        private static Color GetToolStripDropDownCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        private static Color GetToolStripDropDownCheckedSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps Text as well as Background, which the checked and selected drop-down states do not.
        /// </summary>
        private static Color GetToolStripDropDownDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background is mapped. Text and Border requests throw.
        /// </summary>
        private static Color GetToolStripDropDownImageMarginColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background is mapped, as for the checked drop-down states.
        /// </summary>
        private static Color GetToolStripDropDownSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// This is the only member that returns Color.Green, used for Background. Text is also
        /// mapped, to Color.Red.
        /// </summary>
        private static Color GetToolStripGripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Green;
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The item and disabled item states map only Text, and to the same color, so this resolver
        /// does not separate enabled from disabled items.
        /// </summary>
        private static Color GetToolStripItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        private static Color GetToolStripItemDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps Text and Border. Background requests for a tool-strip menu item throw.
        /// </summary>
        private static Color GetToolStripMenuItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        private static Color GetToolStripMenuItemDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the shared Gray (224) fill, the same value as the button background.
        /// </summary>
        private static Color GetToolStripPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Background is mapped.
        /// </summary>
        private static Color GetToolStripPanelOverflowButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Maps Background and Text but has no Border case.
        /// </summary>
        private static Color GetToolStripSeparatorColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The plain state has no Border case, and the selected state below has only a Border case,
        /// so neither state answers all three elements.
        /// </summary>
        private static Color GetToolStripTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Border is mapped. Asking a selected tool-strip text box for Background or Text
        /// throws.
        /// </summary>
        private static Color GetToolStripTextBoxSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.Red;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Tab button states map Background and Text only. Border colors come from the TabControl
        /// states instead.
        /// </summary>
        private static Color GetTabButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Returns WrongBackColor (Color.Red) for Background and WrongTextColor (Color.DarkRed) for
        /// Text.
        /// </summary>
        private static Color GetTabButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return WrongBackColor;
                case ElementType.Text: return WrongTextColor;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Color.DarkGray here is System.Drawing's named color (169,169,169), darker than the Gray
        /// field (224) used for the selected state.
        /// </summary>
        private static Color GetTabButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.DarkGray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Selected uses the Gray field (224). That is lighter than the 169 hover fill and darker
        /// than the LightGray (241) fill of the resting tab.
        /// </summary>
        private static Color GetTabButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                case ElementType.Text: return Color.Black;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border is System.Drawing's Color.DarkGray (169). The hover and selected tab-control
        /// states return the DarkGray field (200), so this resting border is darker than both.
        /// </summary>
        private static Color GetTabControlColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Hover and selected return the same 200 border, so this resolver does not separate those
        /// two tab-control states.
        /// </summary>
        private static Color GetTabControlHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Only Border is mapped, with the same DarkGray field value as the hover state.
        /// </summary>
        private static Color GetTabControlSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return DarkGray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The viewer maps only Background, to the Gray field (224). Text and Border requests for
        /// the viewer throw.
        /// </summary>
        private static Color GetViewerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                default: throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }
    }
}
#pragma warning restore SA1101 // Prefix local calls with this
