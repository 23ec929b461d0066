/*
 * Maps a pair of control kind and visual element to a fixed color for the designer's theme.
 * GetColor is the single public entry point. It switches on the ControlType, hands the ElementType
 * to one private helper per control kind, and wraps that helper's Color into a nullable result.
 * The helpers draw on a small set of static readonly ARGB values, so related controls share the
 * same grays. Each helper answers only the elements its switch lists and throws
 * ArgumentOutOfRangeException for any other element. A control kind with no case returns null
 * instead, so callers get two different outcomes for unsupported input.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Every member is static. The only shared state is the readonly color fields below, which are
    /// set once when the type initializes. No lookup changes anything, so calls can come in any
    /// order.
    /// </summary>
    internal static class ThemeColorResolver
    {
        // Common
        private static readonly Color LightGray = Color.FromArgb(241, 241, 241);
        /// <summary>
        /// RGB 224,224,224, the same components as DesignerSurfaceGray. It is read for button and
        /// viewer backgrounds, combo item hover fill and border, checked list items, disabled
        /// button text, the tool strip panel and selected tab buttons.
        /// </summary>
        private static readonly Color Gray = Color.FromArgb(224, 224, 224);
        /// <summary>
        /// RGB 200,200,200. This is lighter than the named Color.DarkGray, which is 169,169,169.
        /// Both appear in this class, so check which one a lookup uses before changing either.
        /// </summary>
        private static readonly Color DarkGray = Color.FromArgb(200, 200, 200);
        /// <summary>
        /// RGB 210,210,210. It sits between Gray and LightGray and is returned only for the ruler's
        /// ControlBounds element.
        /// </summary>
        private static readonly Color ControlBoundsGrey = Color.FromArgb(210, 210, 210);
        /// <summary>
        /// It has the same value as Gray but is a separate field. Editing it changes only the
        /// designer surface, the page designer panel and the outer ruler backgrounds, and leaves
        /// every lookup that reads Gray untouched.
        /// </summary>
        private static readonly Color DesignerSurfaceGray = Color.FromArgb(224, 224, 224);
        private static readonly Color CaptionBlue = Color.FromArgb(51, 102, 153);
        /// <summary>
        /// Color.Red and Color.DarkRed under their own names. The tab button disabled lookup is the
        /// only one that reads these two fields.
        /// </summary>
        private static readonly Color WrongBackColor = Color.Red;
        private static readonly Color WrongTextColor = Color.DarkRed;


        /// <summary>
        /// The result comes straight from the matching helper. For example, (Panel, Background)
        /// goes to GetPanelColor and returns LightGray, 241,241,241. (CheckBox, Background) reaches
        /// GetCheckBoxColor, which has no Background case, so it throws instead of returning null.
        /// Callers should therefore ask only for pairs a helper lists, or catch
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Color? GetColor(ControlType control, ElementType element)
        {
            // Each case maps exactly one ControlType to one helper. The blank-line groups are only
            // visual, and the order of the cases has no effect on the result.
            switch (control)
            {
                // The implicit conversion from Color to Color? wraps every helper's non-null
                // result. Null can only come from the default branch.
                case ControlType.Viewer: return GetViewerColor(element);

                case ControlType.CheckBox: return GetCheckBoxColor(element);
                case ControlType.CheckBoxDisabled: return GetCheckBoxDisabledColor(element);
                case ControlType.ComboBox: return GetComboBoxColor(element);
                case ControlType.ComboBoxDisabled: return GetComboBoxDisabledColor(element);
                case ControlType.ComboBoxItem: return GetComboBoxItemColor(element);
                case ControlType.ComboBoxItemHover: return GetComboBoxItemHoverColor(element);
                case ControlType.DateTimePicker: return GetDateTimePickerColor(element);
                case ControlType.DateTimePickerCalendarTitle: return GetDateTimePickerCalendarTitleColor(element);
                case ControlType.DesignerSurface: return GetDesignerSurfaceColor(element);
                case ControlType.Panel: return GetPanelColor(element);
                case ControlType.Ruler: return GetRulerColor(element);
                case ControlType.RulerInner: return GetRulerInnerColor(element);
                case ControlType.RulerOuter: return GetRulerOuterColor(element);

                case ControlType.ActiveCaption: return GetActiveCaptionColor(element);
                case ControlType.Button: return GetButtonColor(element);
                case ControlType.ButtonChecked: return GetButtonCheckedColor(element);
                case ControlType.ButtonDisabled: return GetButtonDisabledColor(element);
                case ControlType.ButtonHover: return GetButtonHoverColor(element);
                case ControlType.ButtonPressed: return GetButtonPressedColor(element);
                case ControlType.ListBox: return GetListBoxColor(element);
                case ControlType.ListBoxItem: return GetListBoxItemColor(element);
                case ControlType.ListBoxItemChecked: return GetListBoxItemCheckedColor(element);
                case ControlType.TextBox: return GetTextBoxColor(element);
                case ControlType.TextBoxDisabled: return GetTextBoxDisabledColor(element);
                case ControlType.TreeView: return GetTreeViewColor(element);

                // These page designer cases share colors with the designer surface group above.
                // The page designer panel uses the same background as DesignerSurface but a
                // lighter border.
                case ControlType.PageDesignerPanel: return GetPageDesignerPanelColor(element);
                case ControlType.PageThumbnail: return GetPageThumbnailColor(element);
                case ControlType.PageThumbnailSelected: return GetPageThumbnailSelectedColor(element);

                case ControlType.SidebarHeader: return GetSidebarHeaderColor(element);

                case ControlType.Menu: return GetMenuColor(element);
                case ControlType.MenuItemArrow: return GetMenuItemArrowColor(element);
                case ControlType.MenuItemPressed: return GetMenuItemPressedColor(element);
                case ControlType.MenuItemSelected: return GetMenuItemSelectedColor(element);
                case ControlType.ToolStrip: return GetToolStripColor(element);
                case ControlType.ToolStripButtonHoverActive: return GetToolStripButtonHoverActiveColor(element);
                case ControlType.ToolStripButtonHoverInactive: return GetToolStripButtonHoverInactiveColor(element);
                case ControlType.ToolStripButtonSelected: return GetToolStripButtonSelectedColor(element);
                case ControlType.ToolStripDropDown: return GetToolStripDropDownColor(element);
                case ControlType.ToolStripDropDownChecked: return GetToolStripDropDownCheckedColor(element);
                case ControlType.ToolStripDropDownCheckedSelected: return GetToolStripDropDownCheckedSelectedColor(element);
                case ControlType.ToolStripDropDownDisabled: return GetToolStripDropDownDisabledColor(element);
                case ControlType.ToolStripDropDownImageMargin: return GetToolStripDropDownImageMarginColor(element);
                case ControlType.ToolStripDropDownSelected: return GetToolStripDropDownSelectedColor(element);
                case ControlType.ToolStripGrip: return GetToolStripGripColor(element);
                case ControlType.ToolStripItem: return GetToolStripItemColor(element);
                case ControlType.ToolStripItemDisabled: return GetToolStripItemDisabledColor(element);
                case ControlType.ToolStripMenuItem: return GetToolStripMenuItemColor(element);
                case ControlType.ToolStripPanel: return GetToolStripPanelColor(element);
                case ControlType.ToolStripPanelOverflowButton: return GetToolStripPanelOverflowButtonColor(element);
                case ControlType.ToolStripSeparator: return GetToolStripSeparatorColor(element);
                case ControlType.ToolStripTextBox: return GetToolStripTextBoxColor(element);
                case ControlType.ToolStripTextBoxSelected: return GetToolStripTextBoxSelectedColor(element);

                case ControlType.TabButton: return GetTabButtonColor(element);
                case ControlType.TabButtonDisabled: return GetTabButtonDisabledColor(element);
                case ControlType.TabButtonHover: return GetTabButtonHoverColor(element);
                case ControlType.TabButtonSelected: return GetTabButtonSelectedColor(element);
                case ControlType.TabControl: return GetTabControlColor(element);
                case ControlType.TabControlHover: return GetTabControlHoverColor(element);
                case ControlType.TabControlSelected: return GetTabControlSelectedColor(element);
                // This branch is reached by any ControlType without a case above, including a raw
                // numeric value cast to the enum. The default of Color? is null, so unknown
                // control kinds return null rather than throwing.
                default: return default;
            }
        }

        /// <summary>
        /// The background is the 224 surface gray. The border is a literal 160,160,160, darker than
        /// every shared field, so the surface edge stands out against panels around it.
        /// </summary>
        private static Color GetDesignerSurfaceColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray; // gray
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.FromArgb(160, 160, 160); // gray
            }
            // The exception carries the parameter name and the rejected element as its actual
            // value. GetColor has no try block, so the exception passes through it to the caller
            // unchanged. Every helper below ends with this same throw for elements its switch
            // omits.
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Background and border are both LightGray, 241. The panel's outline is therefore drawn in
        /// its own fill color and does not show.
        /// </summary>
        private static Color GetPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The background matches the designer surface at 224. The border is LightGray at 241, so
        /// the edge is lighter than the fill, the reverse of the DesignerSurface lookup.
        /// </summary>
        private static Color GetPageDesignerPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Text is answered. A check box still has a case in GetColor, but asking it for
        /// Background or Border throws rather than returning null.
        /// </summary>
        private static Color GetCheckBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Disabled check box text drops from black to the shared DarkGray, 200. Only Text is
        /// answered, just as in the enabled state.
        /// </summary>
        private static Color GetCheckBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return DarkGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The border literal 100,100,100 is the darkest gray in this class. It gives the white
        /// combo box a clearly visible edge.
        /// </summary>
        private static Color GetComboBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.FromArgb(100, 100, 100); // tooltip border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only the fill and the outline change from the enabled combo box: white becomes 241 and
        /// the border lightens from 100 to 200. The text stays black.
        /// </summary>
        private static Color GetComboBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The border equals the white background, so an unhovered item shows no outline.
        /// </summary>
        private static Color GetComboBoxItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.White;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The hover fill and border are both Gray, 224. The hovered item reads as a solid band one
        /// step darker than the 241 used elsewhere.
        /// </summary>
        private static Color GetComboBoxItemHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray; // gray
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Gray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// This is the only lookup that answers ElementType.ControlBounds. For example, (Ruler,
        /// ControlBounds) returns ControlBoundsGrey, 210, while (Ruler, Background) returns 241.
        /// </summary>
        private static Color GetRulerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray; // gray
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray; // gray
                case ElementType.ControlBounds: return ControlBoundsGrey; // Ruler Control Bounds gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, with the same 241 as the main ruler lookup. Text and Border
        /// throw.
        /// </summary>
        private static Color GetRulerInnerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The outer ruler has a 224 fill with a 241 border and no Text case. Asking for its text
        /// color throws.
        /// </summary>
        private static Color GetRulerOuterColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DesignerSurfaceGray; // gray
                case ElementType.Border: return LightGray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A 200 gray caption fill with black text. This lookup has no Border case.
        /// </summary>
        private static Color GetActiveCaptionColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray;
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A 224 fill with a 200 border, so the button edge is one step darker than its face.
        /// </summary>
        private static Color GetButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray; // gray
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// This lookup has no Text case, so a checked button's text color must come from elsewhere
        /// or the call throws. Both listed elements return Color.Red, 255,0,0.
        /// </summary>
        private static Color GetButtonCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Disabled text is Gray, 224, on a LightGray, 241, face. The two differ by 17 per channel,
        /// which dims the label. The border stays 200, as in the enabled button.
        /// </summary>
        private static Color GetButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Gray; // gray
                case ElementType.Border: return DarkGray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Background, text and border all return Color.Red. Text drawn on this background has the
        /// same color as its fill.
        /// </summary>
        private static Color GetButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                case ElementType.Border: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The pressed state returns the same three Color.Red values as the hover lookup.
        /// </summary>
        private static Color GetButtonPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red;
                case ElementType.Border: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The list box itself answers only Background and Text. Its Border throws, unlike its
        /// items.
        /// </summary>
        private static Color GetListBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The border is Color.Transparent, whose alpha is 0, so drawing this border leaves the
        /// pixels under it unchanged.
        /// </summary>
        private static Color GetListBoxItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Transparent;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A checked item differs from a plain item only in its background, which is 224 instead of
        /// white. The text stays black and the border stays transparent.
        /// </summary>
        private static Color GetListBoxItemCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray; // gray
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Transparent;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A white field with black text and a Color.Red border.
        /// </summary>
        private static Color GetTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Color.LightGray here is the named color 211,211,211, not this class's LightGray field at
        /// 241. The disabled border is therefore darker than the shared 241 gray.
        /// </summary>
        private static Color GetTextBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return Color.LightGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A 241 fill with black text. A tree view's Border throws.
        /// </summary>
        private static Color GetTreeViewColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A thumbnail's border equals its 241 fill, so an unselected thumbnail shows no outline.
        /// </summary>
        private static Color GetPageThumbnailColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return LightGray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Selection darkens the fill from 241 to 200. This lookup has no Border case, so asking a
        /// selected thumbnail for its border throws, while the unselected one answers.
        /// </summary>
        private static Color GetPageThumbnailSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray; // gray
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// This is the only lookup that reads SystemColors. It returns whatever the operating
        /// system's active-caption colors are when called, so the result can change with the user's
        /// color scheme, unlike every fixed ARGB value here.
        /// </summary>
        private static Color GetSidebarHeaderColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return SystemColors.ActiveCaption;
                case ElementType.Text: return SystemColors.ActiveCaptionText;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A white field with black text and the shared 200 border, matching the button border.
        /// </summary>
        private static Color GetDateTimePickerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.White;
                case ElementType.Text: return Color.Black;
                case ElementType.Border: return DarkGray; // gray
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// A 200 title fill with black text. The title has no Border case.
        /// </summary>
        private static Color GetDateTimePickerCalendarTitleColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return DarkGray;
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }
        
        /// <summary>
        /// The fill is Color.Red and the border is the named Color.BlueViolet. Asking a tool strip
        /// for Text throws.
        /// </summary>
        private static Color GetToolStripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.BlueViolet; // outer border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only the border is answered, with the named Color.Blue. Background and Text throw for
        /// this control kind.
        /// </summary>
        private static Color GetMenuColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.Blue; // top border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, with Color.Red.
        /// </summary>
        private static Color GetMenuItemArrowColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, with the same Color.Red as the arrow and selected menu item
        /// lookups.
        /// </summary>
        private static Color GetMenuItemPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered.
        /// </summary>
        private static Color GetMenuItemSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered. The active and inactive hover lookups that follow return
        /// the same Color.Red.
        /// </summary>
        private static Color GetToolStripButtonHoverActiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        private static Color GetToolStripButtonHoverInactiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Both elements return Color.Red. Per the existing notes, background and border stand for
        /// two different visual states.
        /// </summary>
        private static Color GetToolStripButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red; // pressed
                case ElementType.Border: return Color.Red; // selected
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// This is one of the few tool strip lookups answering all three of Background, Border and
        /// Text, each with Color.Red.
        /// </summary>
        private static Color GetToolStripDropDownColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Border: return Color.Red; // outer border
                case ElementType.Text: return Color.Red; // group name
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered.
        /// </summary>
        private static Color GetToolStripDropDownCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, as in the checked lookup above.
        /// </summary>
        private static Color GetToolStripDropDownCheckedSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Background and Text are answered. Border throws.
        /// </summary>
        private static Color GetToolStripDropDownDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red; // close group button arrow
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered. It covers the image margin strip of the drop-down.
        /// </summary>
        private static Color GetToolStripDropDownImageMarginColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered.
        /// </summary>
        private static Color GetToolStripDropDownSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Green background with Color.Red text. This is the only lookup here that returns the
        /// named Color.Green.
        /// </summary>
        private static Color GetToolStripGripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Green;
                case ElementType.Text: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Text is answered. The enabled and disabled tool strip item lookups return the same
        /// Color.Red.
        /// </summary>
        private static Color GetToolStripItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        private static Color GetToolStripItemDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Text and Border both return Color.Red. According to the existing notes, Border is used
        /// here for shortcut text rather than an outline.
        /// </summary>
        private static Color GetToolStripMenuItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red; // item text
                case ElementType.Border: return Color.Red; // item shortcut text
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Text is answered, with Color.Red.
        /// </summary>
        private static Color GetToolStripMenuItemDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Text: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, with Gray, 224.
        /// </summary>
        private static Color GetToolStripPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray; // gray panel background, gray menu background
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered.
        /// </summary>
        private static Color GetToolStripPanelOverflowButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Background and Text are answered. Per the existing note, Text stands for the separator's
        /// shadow.
        /// </summary>
        private static Color GetToolStripSeparatorColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red;
                case ElementType.Text: return Color.Red; // shadow
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Background and Text are answered, both with Color.Red. A tool strip text box's Border
        /// throws, while the selected variant below answers only Border.
        /// </summary>
        private static Color GetToolStripTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.Red; // vertical border fill
                case ElementType.Text: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Border is answered.
        /// </summary>
        private static Color GetToolStripTextBoxSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.Red;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Tab buttons step through three backgrounds: 241 by default, 169 on hover (the named
        /// Color.DarkGray) and 224 when selected. The text stays black in every state.
        /// </summary>
        private static Color GetTabButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return LightGray; // default backcolor
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// This lookup reads the two Wrong fields, giving a red fill with dark red text. It has no
        /// Border case.
        /// </summary>
        private static Color GetTabButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return WrongBackColor;
                case ElementType.Text: return WrongTextColor;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Color.DarkGray is the named 169,169,169, not the class field at 200. The hover fill is
        /// therefore darker than both the default 241 and the selected 224.
        /// </summary>
        private static Color GetTabButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Color.DarkGray; // highlight backcolor
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Selection uses Gray, 224, which sits between the default 241 and the hover 169.
        /// </summary>
        private static Color GetTabButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
                case ElementType.Text: return Color.Black;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// The plain tab control border is the named Color.DarkGray at 169. The hover and selected
        /// lookups below use the class field DarkGray at 200, so those borders are lighter than the
        /// plain one.
        /// </summary>
        private static Color GetTabControlColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return Color.DarkGray; // Page Designer border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Border is answered, with the class field at 200, the same value as the selected tab
        /// control.
        /// </summary>
        private static Color GetTabControlHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return DarkGray; // Page Designer highlight border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Border is answered, the same as the hover lookup.
        /// </summary>
        private static Color GetTabControlSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border: return DarkGray; // Page Designer highlight border
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }

        /// <summary>
        /// Only Background is answered, with Gray, 224. Asking the viewer for Text or Border
        /// throws.
        /// </summary>
        private static Color GetViewerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background: return Gray;
            }
            throw new ArgumentOutOfRangeException(nameof(element), element, null);
        }
    }
}
