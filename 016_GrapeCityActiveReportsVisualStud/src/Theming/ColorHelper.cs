/*
 * Turns a pair of control kind and element part into a colour read from the current Visual Studio
 * theme, so WinForms controls can be painted to match the IDE. GetVsColor is the only public
 * colour entry. It switches on ControlType to a private mapper, which switches on ElementType and
 * usually returns VSColorTheme.GetThemedColor for one theme key. A few mappers compute a darker
 * shade or use a Windows system colour, and any pair with no mapping throws
 * ArgumentOutOfRangeException. CreateInvertedBitmap copies a bitmap and has the shell recolour its
 * pixels for a given background, using an IVsUIShell5 service fetched lazily into a static field;
 * both it and the service getter demand the UI thread. ForEach is an enumeration helper that skips
 * null elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.VisualStudio.Theming
{
    /// <summary>
    /// The class is static so that the cached shell service is shared by every caller in the
    /// process. It also lets ForEach be declared as an extension method, which C# allows only in a
    /// static non-generic class.
    /// </summary>
    internal static class ColorHelper
    {
        private static readonly Color WrongBackColor = Color.Red;
        private static readonly Color WrongTextColor = Color.DarkRed;
        /// <summary>
        /// Filled on the first access to VsUIShell5 that finds the service, then reused. It is
        /// touched only inside that getter, which checks for the UI thread first, so there is no
        /// locking around it.
        /// </summary>
        private static IVsUIShell5 _vsUIShell5;

        /// <summary>
        /// Returns a recoloured copy and leaves the passed bitmap unchanged; the caller owns the
        /// returned bitmap and is responsible for disposing it. Editing a clone means a bitmap used
        /// elsewhere is not altered by this call.
        /// </summary>
        public static Bitmap CreateInvertedBitmap(Bitmap bitmap, Color backgroundColor)
        {
            // Fails before anything is allocated when called off the main thread. The shell
            // service used below has to be reached from the UI thread, and the VsUIShell5 getter
            // repeats the same check.
            ThreadHelper.ThrowIfNotOnUIThread("CreateInvertedBitmap");
            // The Bitmap(Image) constructor produces a separate bitmap, so the lock and the edits
            // below work on memory that does not belong to the argument.
            var clonedBitmap = new Bitmap(bitmap);
            var rect = new Rectangle(0, 0, clonedBitmap.Width, clonedBitmap.Height);
            // Locking in the clone's own pixel format gives its raw layout with no conversion.
            // ReadWrite is needed because the edited bytes are written back through the same
            // pointer.
            var bitmapData = clonedBitmap.LockBits(rect, ImageLockMode.ReadWrite, clonedBitmap.PixelFormat);
            // Scan0 is the address of the locked pixel buffer and is valid only between LockBits
            // and UnlockBits.
            var scanPtr = bitmapData.Scan0;
            // Stride is the byte width of one row including padding to a four-byte boundary, and
            // it is negative for bottom-up bitmaps, hence Math.Abs. A 10 by 10 image at 24 bits
            // per pixel has 30-byte rows padded to a stride of 32, giving 320 bytes. A 16 by 16
            // image at 32 bits per pixel gives 64 times 16, which is 1024 bytes.
            var length = Math.Abs(bitmapData.Stride) * clonedBitmap.Height;
            var bytes = new byte[length];
            // ThemeDIBits takes a managed byte array, so the whole locked buffer, row padding
            // included, is copied out first.
            Marshal.Copy(scanPtr, bytes, 0, length);
            // The shell rewrites the array in place against the given background. The true
            // argument marks the buffer as top-down, with its first row at the top of the image.
            // ToArgb returns a signed int and the uint cast keeps its bits, so opaque white, whose
            // ToArgb is -1, is passed as 0xFFFFFFFF.
            VsUIShell5.ThemeDIBits((uint)bytes.Length, bytes, (uint)clonedBitmap.Width, (uint)clonedBitmap.Height, true, (uint)backgroundColor.ToArgb());
            // Without this copy back the clone would be returned with its original pixels. The
            // copy has to happen before UnlockBits, while Scan0 still points at the locked buffer.
            Marshal.Copy(bytes, 0, scanPtr, length);
            // Releasing the lock makes the written pixels part of the bitmap and lets it be drawn
            // or locked again.
            clonedBitmap.UnlockBits(bitmapData);
            return clonedBitmap;
        }

        /// <summary>
        /// On first use, asks the global service provider for SVsUIShell and casts it to
        /// IVsUIShell5. The as cast yields null when the service is missing or does not implement
        /// the interface. A null result is not cached, so each later access repeats the lookup
        /// instead of keeping the failure.
        /// </summary>
        private static IVsUIShell5 VsUIShell5
        {
            get
            {
                // GlobalProvider and the services it hands out belong to the main thread, so this
                // check guards both the lookup and the cached field.
                ThreadHelper.ThrowIfNotOnUIThread("VsUIShell5");
                return _vsUIShell5 ?? (_vsUIShell5 = ServiceProvider.GlobalProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5);
            }
        }

        /// <summary>
        /// Picks the per-control mapper and passes the element on. Colours are looked up on every
        /// call and none are cached, so a call made after the user switches theme gets the new
        /// theme's colour, while results a caller kept from earlier do not change. Each mapper
        /// accepts only some ElementType values. For example, GetVsColor(ControlType.Label,
        /// ElementType.Background) throws from GetLabelColor, not from this switch.
        /// </summary>
        public static Color GetVsColor(ControlType control, ElementType element)
        {
            switch (control)
            {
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
                // CheckBox, Label and RadioButton go to three separate mappers that return the
                // same SystemCaptionText colour; only the disabled check box and radio button
                // differ, and both use gray text.
                case ControlType.CheckBox:
                    return GetCheckBoxColor(element);
                case ControlType.CheckBoxDisabled:
                    return GetCheckBoxDisabledColor(element);
                case ControlType.Label:
                    return GetLabelColor(element);
                // ComboBox and TextBox, and their Disabled forms, go to separate mappers that use
                // identical keys. Changing one pair without the other makes text boxes and combo
                // boxes look different.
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
                case ControlType.DesignerPanel:
                    return GetDesignerPanelColor(element);
                // Form, Panel and PropertyTable all go to GetPanelColor, so the three share the
                // panel background, text and border keys and change together.
                case ControlType.Form:
                    return GetPanelColor(element);
                case ControlType.GroupBox:
                    return GetGroupBoxColor(element);
                case ControlType.LayerListToolbar:
                    return GetLayerListToolbarColor(element);
                case ControlType.LayerListToolbarButton:
                    return GetLayerListToolbarButtonColor(element);
                case ControlType.ListBox:
                    return GetListBoxColor(element);
                case ControlType.ListBoxItem:
                    return GetListBoxItemolor(element);
                case ControlType.ListBoxItemChecked:
                    return GetListBoxItemCheckedColor(element);
                case ControlType.Panel:
                    return GetPanelColor(element);
                case ControlType.PageThumbnail:
                    return GetPageThumbnailColor(element);
                case ControlType.PageThumbnailSelected:
                    return GetPageThumbnailSelectedColor(element);
                case ControlType.PropertyTable:
                    return GetPanelColor(element);
                case ControlType.PanelSeparator:
                    return GetPanelSeparatorColor(element);
                case ControlType.RadioButton:
                    return GetRadioButtonColor(element);
                case ControlType.RadioButtonDisabled:
                    return GetRadioButtonDisabledColor(element);
                case ControlType.Ruler:
                    return GetRulerColor(element);
                case ControlType.RulerInner:
                    return GetRulerInnerColor(element);
                case ControlType.RulerOuter:
                    return GetRulerOuterColor(element);
                case ControlType.TextBox:
                    return GetTextBoxColor(element);
                case ControlType.TextBoxDisabled:
                    return GetTextBoxDisabledColor(element);
                case ControlType.TreeView:
                    return GetTreeViewColor(element);
                case ControlType.TreeViewSelectedNode:
                    return GetTreeViewSelectedNodeColor(element);
                case ControlType.Viewer:
                    return GetViewerColor(element);
                case ControlType.SidebarHeader:
                    return GetSidebarHeaderColor(element);
                // The ToolStripComboBoxArrow cases answer Background and Foreground for the arrow,
                // while the plain ToolStripComboBox cases further down answer only Border. Callers
                // must ask the arrow group for fill or glyph colours and the other group for
                // outlines.
                case ControlType.ToolStripComboBoxArrow:
                    return GetToolStripComboBoxArrowColor(element);
                case ControlType.ToolStripComboBoxArrowChecked:
                    return GetToolStripComboBoxArrowCheckedColor(element);
                case ControlType.ToolStripComboBoxArrowDisabled:
                    return GetToolStripComboBoxArrowDisabledColor(element);
                case ControlType.ToolStripComboBoxArrowHover:
                    return GetToolStripComboBoxArrowHoverColor(element);
                case ControlType.ToolStripComboBoxArrowHoverDisabled:
                    return GetToolStripComboBoxArrowHoverDisabledColor(element);
                case ControlType.ToolStripComboBoxChecked:
                    return GetToolStripComboBoxCheckedColor(element);
                case ControlType.ToolStripComboBoxDisabled:
                    return GetToolStripComboBoxDisabledColor(element);
                case ControlType.ToolStripComboBoxHover:
                    return GetToolStripComboBoxHoverColor(element);
                case ControlType.ScriptEditorGutter:
                    return GetScriptEditorGutterColor(element);
                case ControlType.ControlRenderingHighlight:
                    return GetControlRenderingHighlightColor(element);
                case ControlType.ControlRenderingWindow:
                    return GetControlRenderingWindowColor(element);
                case ControlType.LayerList:
                    return GetLayerListColor(element);
                case ControlType.LayerListCell:
                    return GetLayerListCellColor(element);
                case ControlType.LayerListCellSelected:
                    return GetLayerListCellSelectedlColor(element);
                case ControlType.LayerListHeaderCell:
                    return GetLayerListHeaderCellColor(element);
                case ControlType.LayerListHeaderCellSelected:
                    return GetLayerListHeaderCellSelectedColor(element);
                // The Tablix group button hover and pressed cases return darker shades computed
                // from a theme colour rather than a theme key as it stands; the factors are in
                // those methods.
                case ControlType.TablixGroupButtonHover:
                    return GetTablixGroupButtonHoverColor(element);
                case ControlType.TablixGroupButtonPressed:
                    return GetTablixGroupButtonPressedColor(element);
                case ControlType.TablixGroupDynamic:
                    return GetTablixGroupDynamicColor(element);
                case ControlType.TablixGroupDynamicSelected:
                    return GetTablixGroupDynamicSelectedColor(element);
                case ControlType.TablixGroupSelectedButtonHover:
                    return GetTablixGroupSelectedButtonHoverColor(element);
                case ControlType.TablixGroupSelectedButtonPressed:
                    return GetTablixGroupSelectedButtonPressedColor(element);
                case ControlType.TablixGroupStatic:
                    return GetTablixGroupStaticColor(element);
                case ControlType.TablixGroupStaticSelected:
                    return GetTablixGroupStaticSelectedColor(element);
                // Tab buttons answer Background and Foreground, while the TabControl cases below
                // answer only Border.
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
                case ControlType.TrackBar:
                    return GetTrackBarColor(element);
                case ControlType.TrackBarHover:
                    return GetTrackBarHoverColor(element);
                case ControlType.TrackBarLine:
                    return GetTrackBarLineColor(element);
                // Any ControlType value without a case, including an integer cast to the enum that
                // matches no member, throws ArgumentOutOfRangeException naming the control
                // parameter and carrying the value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(control), control, null);
            }
        }

        /// <summary>
        /// Handles Background and Foreground only; Border throws. It uses the tool window tab
        /// gradient start and tab text keys, the same pair as GetScriptEditorGutterColor and
        /// GetTabButtonColor, so these three always look alike.
        /// </summary>
        private static Color GetActiveCaptionColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the themed Windows system button keys. Hover and pressed states use command bar
        /// keys instead, so a resting button and a hovered one take colours from different key
        /// groups. All three elements are supported.
        /// </summary>
        private static Color GetButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonFaceColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonShadowColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles only Background and Border; asking for Foreground throws, so a checked button's
        /// text colour has to come from another control type. The keys are the same as in
        /// GetToolStripButtonSelectedColor.
        /// </summary>
        private static Color GetButtonCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Disabled buttons use the inactive caption, inactive caption text and inactive border
        /// system keys, one per element.
        /// </summary>
        private static Color GetButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveCaptionColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveCaptionTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The hover fill is the command bar mouse-over gradient start. The border is the same
        /// CommandBarBorderColorKey that GetButtonPressedColor returns, so only fill and text
        /// change between hover and pressed.
        /// </summary>
        private static Color GetButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseOverBackgroundBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextHoverColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Fill and text come from the command bar mouse-down keys. The same fill key is the border
        /// of a selected tool strip text box in GetToolStripTextBoxSelectedColor.
        /// </summary>
        private static Color GetButtonPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseDownBackgroundBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextMouseDownColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only; Background and Border throw. It uses the same key as
        /// GetLabelColor and GetRadioButtonColor.
        /// </summary>
        private static Color GetCheckBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only, using gray text. It shares that key with
        /// GetRadioButtonDisabledColor.
        /// </summary>
        private static Color GetCheckBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemGrayTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// All three elements come from the combo box keys. GetTextBoxColor returns exactly the
        /// same keys, and GetToolStripComboBoxArrowColor reuses the background and text.
        /// </summary>
        private static Color GetComboBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the disabled combo box keys for all three elements, the same as
        /// GetTextBoxDisabledColor. The background and text keys also serve both disabled arrow
        /// states.
        /// </summary>
        private static Color GetComboBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border returns the same popup background key as Background, so an item's outline is
        /// drawn in its fill colour and no frame shows. Text uses the normal combo box text key.
        /// </summary>
        private static Color GetComboBoxItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxPopupBackgroundBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxPopupBackgroundBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses mouse-over keys for all three elements. Unlike a plain item, whose border matches
        /// its fill, a hovered item gets a border of its own.
        /// </summary>
        private static Color GetComboBoxItemHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverBackgroundBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the drop-down keys rather than the combo box keys that text boxes use. Wherever a
        /// theme gives those groups different values, the date picker differs from neighbouring
        /// input fields.
        /// </summary>
        private static Color GetDateTimePickerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }
        
        /// <summary>
        /// The calendar title takes the drop-down pressed background as its fill and the drop-down
        /// glyph colour as its text. Border throws.
        /// </summary>
        private static Color GetDateTimePickerCalendarTitleColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownMouseDownBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownGlyphColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The background matches GetPanelColor, but the text comes from the tool window tab text
        /// key instead of the panel text key. Border throws, unlike a plain panel.
        /// </summary>
        private static Color GetDesignerPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelGradientDarkColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border returns the same command shelf key as Background, so the frame is drawn in the
        /// fill colour and blends in. Text uses the panel text key.
        /// </summary>
        private static Color GetGroupBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only; a label has no background or border colour here, and asking for
        /// one throws.
        /// </summary>
        private static Color GetLabelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only. CommandBarGradientBeginColorKey is also the background of the
        /// tool strip, the tool strip panel and a pressed menu item, so all four match.
        /// </summary>
        private static Color GetLayerListToolbarColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the mouse-over fill with the selected border. There is no Foreground, so a text
        /// request throws.
        /// </summary>
        private static Color GetLayerListToolbarButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseOverBackgroundBeginColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background and Foreground only, so a Border request throws. GetListBoxItemolor
        /// answers Border with the same key as this background.
        /// </summary>
        private static Color GetListBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same background and text as the list box itself. Border also returns the
        /// background key, so unselected items show no outline against the list.
        /// </summary>
        private static Color GetListBoxItemolor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the system highlight fill and text. Border repeats the fill key, so a checked
        /// item's outline disappears into its highlight. GetControlRenderingHighlightColor returns
        /// the same fill and text but no Border.
        /// </summary>
        private static Color GetListBoxItemCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the tree view background and text, with Border equal to the background, so an
        /// unselected thumbnail has no visible frame. GetTreeViewColor has the same fill and text
        /// but throws for Border.
        /// </summary>
        private static Color GetPageThumbnailColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the active selected tree view item keys. Five other selected-state mappers return
        /// this same pair, so selections in thumbnails, the tree, layer list cells, layer list
        /// headers and Tablix groups all look the same. Border throws.
        /// </summary>
        private static Color GetPageThumbnailSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the document file tab background and text; Border throws.
        /// </summary>
        private static Color GetSidebarHeaderColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.FileTabBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.FileTabTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// GetVsColor reaches this mapper from Form, Panel and PropertyTable; every other mapper is
        /// reached from a single ControlType. An edit here therefore changes all three. Background
        /// uses the dark panel gradient key, the same as GetDesignerPanelColor.
        /// </summary>
        private static Color GetPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelGradientDarkColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, which gives the separator colour; other elements throw.
        /// </summary>
        private static Color GetPanelSeparatorColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.PanelSeparatorColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only, with the same key as check boxes and labels.
        /// </summary>
        private static Color GetRadioButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only, with gray text, the same as disabled check boxes.
        /// </summary>
        private static Color GetRadioButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemGrayTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Built from scroll bar keys. This is the only mapper that handles ArrowBorder, and it
        /// returns the same key as Border. Foreground uses the pressed thumb border key rather than
        /// a text key.
        /// </summary>
        private static Color GetRulerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbPressedBorderColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBorderColorKey);
                case ElementType.ArrowBorder:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the scroll bar thumb fill. That is the same key as the
        /// track bar background.
        /// </summary>
        private static Color GetRulerInnerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbBackgroundColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Background matches GetRulerColor. Border is SystemColors.ControlDarkDark, a Windows
        /// system colour rather than a Visual Studio theme key, so it does not change when the IDE
        /// theme changes.
        /// </summary>
        private static Color GetRulerOuterColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBackgroundColorKey);
                case ElementType.Border:
                    return SystemColors.ControlDarkDark;
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Returns the combo box keys, identical to GetComboBoxColor, so text boxes and combo boxes
        /// render alike.
        /// </summary>
        private static Color GetTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Returns the same keys as GetComboBoxDisabledColor for all three elements.
        /// </summary>
        private static Color GetTextBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the tree view background and text; Border throws.
        /// </summary>
        private static Color GetTreeViewColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Returns the active selection keys in every case and never an inactive variant. A
        /// selected node therefore looks the same whether or not the tree has focus.
        /// </summary>
        private static Color GetTreeViewSelectedNodeColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the project designer tab gradient end key; other elements
        /// throw.
        /// </summary>
        private static Color GetViewerColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ProjectDesignerTabBackgroundGradientEndColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The resting arrow fill and glyph use the plain combo box background and text keys, the
        /// same as the combo box body.
        /// </summary>
        private static Color GetToolStripComboBoxArrowColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The pressed arrow uses the combo box button mouse-down background and glyph keys.
        /// </summary>
        private static Color GetToolStripComboBoxArrowCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxButtonMouseDownBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseDownGlyphColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the disabled combo box background and text.
        /// GetToolStripComboBoxArrowHoverDisabledColor returns the same pair, so hovering a
        /// disabled arrow changes nothing.
        /// </summary>
        private static Color GetToolStripComboBoxArrowDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The hovered arrow uses the combo box button mouse-over background and glyph keys.
        /// </summary>
        private static Color GetToolStripComboBoxArrowHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxButtonMouseOverBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverGlyphColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same keys as the disabled arrow, so a disabled arrow gives no hover feedback.
        /// </summary>
        private static Color GetToolStripComboBoxArrowHoverDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only, using the command bar mouse-down border; Background and Foreground
        /// throw.
        /// </summary>
        private static Color GetToolStripComboBoxCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseDownBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only, using the command bar menu border colour key.
        /// </summary>
        private static Color GetToolStripComboBoxDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only, using the selected border key. That key is also used by checked
        /// buttons, selected tool strip buttons and layer list toolbar buttons.
        /// </summary>
        private static Color GetToolStripComboBoxHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same tool window tab keys as active captions and tab buttons; Border throws.
        /// </summary>
        private static Color GetScriptEditorGutterColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the themed system highlight and highlight text keys; Border throws.
        /// </summary>
        private static Color GetControlRenderingHighlightColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the themed system window and window text keys; Border throws.
        /// </summary>
        private static Color GetControlRenderingWindowColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemWindowColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemWindowTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the tool window background and text, with the floating frame key as Border.
        /// GetLayerListCellColor has the same fill and text but no Border.
        /// </summary>
        private static Color GetLayerListColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowFloatingFrameColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Cells share the list's fill and text, so unselected cells do not stand out. Border
        /// throws.
        /// </summary>
        private static Color GetLayerListCellColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the active selected tree view item keys shared by the other selected-state mappers;
        /// Border throws.
        /// </summary>
        private static Color GetLayerListCellSelectedlColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Takes the header background from HeaderColors and the text from the active command bar
        /// text key, so it mixes two theme key groups.
        /// </summary>
        private static Color GetLayerListHeaderCellColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(HeaderColors.DefaultColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextActiveColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// A selected header cell looks the same as a selected cell, because both use the selected
        /// tree view item keys.
        /// </summary>
        private static Color GetLayerListHeaderCellSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Starts from the drag handle key, which is also the dynamic group fill in
        /// GetTablixGroupDynamicColor. ControlPaint.Dark with 0 returns the standard dark shade of
        /// the base colour, not the base itself, so hovering still darkens the button. The theme
        /// lookup runs before the switch, so an unsupported element costs a lookup before it
        /// throws.
        /// </summary>
        private static Color GetTablixGroupButtonHoverColor(ElementType element)
        {
            var color = VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);

            switch (element)
            {
                case ElementType.Background:
                    return ControlPaint.Dark(color, 0f);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same base as hover, but 0.3 moves the result 30 percent of the way from the
        /// standard dark shade toward the darkest shade. A pressed button is therefore always
        /// darker than a hovered one.
        /// </summary>
        private static Color GetTablixGroupButtonPressedColor(ElementType element)
        {
            var color = VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);

            switch (element)
            {
                case ElementType.Background:
                    return ControlPaint.Dark(color, 0.3f);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The drag handle fill is also the base from which the Tablix button hover and pressed
        /// shades are computed. Text uses the selected command bar text key.
        /// </summary>
        private static Color GetTablixGroupDynamicColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextSelectedColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the selected tree view item keys, the same as a selected static group.
        /// </summary>
        private static Color GetTablixGroupDynamicSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Works like the unselected hover shade but starts from the system highlight key; 0 again
        /// gives the standard dark shade of that highlight.
        /// </summary>
        private static Color GetTablixGroupSelectedButtonHoverColor(ElementType element)
        {
            var color = VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);

            switch (element)
            {
                case ElementType.Background:
                    return ControlPaint.Dark(color, 0f);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Darkens the system highlight with 0.3, giving a deeper shade than the selected hover.
        /// </summary>
        private static Color GetTablixGroupSelectedButtonPressedColor(ElementType element)
        {
            var color = VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);

            switch (element)
            {
                case ElementType.Background:
                    return ControlPaint.Dark(color, 0.3f);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The fill comes from the split button separator key and the text from the
        /// hover-over-selected command bar text key. Static and dynamic groups therefore use
        /// different keys, while their selected forms share one pair.
        /// </summary>
        private static Color GetTablixGroupStaticColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSplitButtonSeparatorColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextHoverOverSelectedColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Once selected, static and dynamic groups look the same, because both use the selected
        /// tree view item keys.
        /// </summary>
        private static Color GetTablixGroupStaticSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// A resting tab uses the same keys as active captions and the script editor gutter.
        /// </summary>
        private static Color GetTabButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Foreground returns the inactive button border key, so a disabled tab's text is drawn in
        /// that border colour. Border throws.
        /// </summary>
        private static Color GetTabButtonDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowButtonInactiveColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowButtonInactiveBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// A hovered tab uses the mouse-over tab background and text keys.
        /// </summary>
        private static Color GetTabButtonHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverBackgroundBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the selected tab background with the active selected text key. No inactive variant
        /// is ever chosen.
        /// </summary>
        private static Color GetTabButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabSelectedTabColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabSelectedActiveTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only; other elements throw.
        /// </summary>
        private static Color GetTabControlColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only, using the mouse-over tab border. GetTabControlSelectedColor returns
        /// the same key, so hovered and selected tab controls share a border.
        /// </summary>
        private static Color GetTabControlHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same border key as the hover state.
        /// </summary>
        private static Color GetTabControlSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only and reads it from the command bar menu border brush key.
        /// GetToolStripDropDownColor and GetToolStripComboBoxDisabledColor use the matching colour
        /// key for their borders.
        /// </summary>
        private static Color GetMenuColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBorderBrushKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only. The value is the submenu glyph colour, returned under
        /// Background.
        /// </summary>
        private static Color GetMenuItemArrowColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuSubmenuGlyphBrushKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the toolbar gradient start. A pressed menu item therefore
        /// has the same colour as the tool strip behind it.
        /// </summary>
        private static Color GetMenuItemPressedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the mouse-over fill with the menu item mouse-over border; Foreground throws.
        /// </summary>
        private static Color GetMenuItemSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseOverBackgroundBeginColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the toolbar fill, with the command bar shadow key as Border; Foreground throws.
        /// </summary>
        private static Color GetToolStripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarGradientBeginColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarShadowColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the menu background gradient start. This differs from
        /// GetToolStripButtonHoverInactiveColor, which uses the mouse-over key.
        /// </summary>
        private static Color GetToolStripButtonHoverActiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the command bar mouse-over fill. Button hover, selected
        /// menu items and layer list toolbar buttons use the same key.
        /// </summary>
        private static Color GetToolStripButtonHoverInactiveColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseOverBackgroundBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the same keys as GetButtonCheckedColor.
        /// </summary>
        private static Color GetToolStripButtonSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Fill and text come from brush keys and the border from a colour key; all three elements
        /// are supported. The fill key is also the border of disabled tool strip items and menu
        /// items, so those borders blend into the drop-down.
        /// </summary>
        private static Color GetToolStripDropDownColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextActiveBrushKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the selected icon key.
        /// </summary>
        private static Color GetToolStripDropDownCheckedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSelectedIconColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the hover-over-selected icon key.
        /// </summary>
        private static Color GetToolStripDropDownCheckedSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarHoverOverSelectedIconColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the disabled drop-down background and text. The text key is also the foreground of
        /// a disabled tool strip item.
        /// </summary>
        private static Color GetToolStripDropDownDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the command bar menu icon background brush key.
        /// </summary>
        private static Color GetToolStripDropDownImageMarginColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuIconBackgroundBrushKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the mouse-over menu item fill and text; Border throws.
        /// </summary>
        private static Color GetToolStripDropDownSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The grip uses two colours: Background is the drag handle shadow and Foreground is the
        /// drag handle itself, the same key the Tablix button shades start from.
        /// </summary>
        private static Color GetToolStripGripColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleShadowColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Foreground only, using system menu text. That key is also the tool strip text
        /// box foreground.
        /// </summary>
        private static Color GetToolStripItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemMenuTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Border returns the menu background brush key, the same as the drop-down fill, so a
        /// disabled item's outline is drawn in the menu colour. Background throws.
        /// </summary>
        private static Color GetToolStripItemDisabledColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledTextColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Foreground is the menu item mouse-over text brush key. Border matches the drop-down
        /// fill, as for disabled items. Background throws.
        /// </summary>
        private static Color GetToolStripMenuItemColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverTextBrushKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only. It uses the same key as the tool strip fill, so the panel
        /// matches the tool strips it holds.
        /// </summary>
        private static Color GetToolStripPanelColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarGradientBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, using the command bar options background key.
        /// </summary>
        private static Color GetToolStripPanelOverflowButtonColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarOptionsBackgroundColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// The two elements use two different separator keys: Background uses the menu separator
        /// brush key and Foreground uses the toolbar separator colour key.
        /// </summary>
        private static Color GetToolStripSeparatorColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuSeparatorBrushKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarToolBarSeparatorColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses the menu background gradient start as fill and system menu text as foreground.
        /// Border throws; a border is mapped only for the selected variant.
        /// </summary>
        private static Color GetToolStripTextBoxColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.SystemMenuTextColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Border only, taken from the command bar mouse-down background key, which is also
        /// the pressed button fill.
        /// </summary>
        private static Color GetToolStripTextBoxSelectedColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseDownBackgroundBeginColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Uses scroll bar thumb keys for all three elements; the fill matches GetRulerInnerColor.
        /// </summary>
        private static Color GetTrackBarColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbGlyphColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Combines the thumb mouse-over fill, the pressed arrow glyph as Foreground, and the thumb
        /// glyph mouse-over border.
        /// </summary>
        private static Color GetTrackBarHoverColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbMouseOverBackgroundColorKey);
                case ElementType.Foreground:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarArrowGlyphPressedColorKey);
                case ElementType.Border:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbGlyphMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Handles Background only, taken from the thumb mouse-over border key.
        /// </summary>
        private static Color GetTrackBarLineColor(ElementType element)
        {
            switch (element)
            {
                case ElementType.Background:
                    return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbMouseOverBorderColorKey);
                default:
                    throw new ArgumentOutOfRangeException(nameof(element), element, null);
            }
        }

        /// <summary>
        /// Runs action on each non-null element immediately, unlike LINQ operators, which defer
        /// work until enumerated. The class constraint allows the null comparison and rules out
        /// value types. An exception thrown by action ends the loop, and elements already passed
        /// stay processed.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
            where T : class
        {
            // Both arguments are checked before enumeration starts, so a null action never leaves
            // a sequence partly walked.
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (action == null)
                throw new ArgumentNullException(nameof(action));

            foreach (var item in source)
            {
                // Nulls are skipped without notice: for { a, null, b } the action runs twice, on a
                // and on b.
                if (item == null)
                    continue;

                action(item);
            }
        }
    }
}
