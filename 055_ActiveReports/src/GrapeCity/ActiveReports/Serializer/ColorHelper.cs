/*
 * Turns a pair of control kind and element into a concrete Visual Studio theme color, and
 * re-themes bitmaps through the shell. GetVsColor dispatches on the control kind to one private
 * lookup per kind. Each lookup switches on the element and reads a theme key through VSColorTheme,
 * so every call reflects whatever theme is active at that moment. Any pairing not listed throws
 * ArgumentOutOfRangeException. CreateInvertedBitmap copies a bitmap's raw pixels into a managed
 * buffer, hands them to IVsUIShell5.ThemeDIBits against a background color, and writes them back.
 * The only shared state is the lazily fetched shell service, and everything that reaches it
 * demands the UI thread.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// Apart from the cached shell service and the two fixed colors at the end, the class holds no
	/// state, so its color lookups can be called in any order and repeated freely.
	/// </summary>
	internal static class ColorHelper
	{
		/// <summary>
		/// Creates a copy of the bitmap themed by the shell against the given background color.
		/// </summary>
		/// <param name="bitmap">Bitmap to theme.</param>
		/// <param name="backgroundColor">Background color the bitmap is themed against.</param>
		/// <returns>A themed copy of the passed image.</returns>
		public static Bitmap CreateInvertedBitmap(Bitmap bitmap, Color backgroundColor)
		{
			// Throws before anything is allocated when called off the UI thread. The shell service
			// and ThemeDIBits are used only from that thread here.
			ThreadHelper.ThrowIfNotOnUIThread(nameof(CreateInvertedBitmap));
			// Working on a copy leaves the caller's bitmap untouched. The returned bitmap is a new
			// object that the caller owns and should dispose.
			var result = new Bitmap(bitmap);
			Rectangle rect = new Rectangle(0, 0, result.Width, result.Height);
			// Locks in the bitmap's own pixel format, so the buffer holds the native byte layout.
			// ReadWrite is needed because the themed bytes are written back through the same lock.
			var bitmapData = result.LockBits(rect, ImageLockMode.ReadWrite, result.PixelFormat);
			// Scan0 points at the first scan line in memory order. The whole block from here spans
			// height times the absolute stride.
			IntPtr iptr = bitmapData.Scan0;

			// Stride can be negative for bottom-up layouts and includes each row's padding to a
			// 4-byte boundary, so its absolute value is used. For example, 16x16 at 32 bits per
			// pixel gives a stride of 64 and 64 * 16 = 1024 bytes, while a 10-pixel row at 24 bits
			// needs 30 bytes and is padded to 32.
			int bytes = Math.Abs(bitmapData.Stride) * result.Height;
			byte[] rgbValues = new byte[bytes];

			// ThemeDIBits takes a managed byte array, so the locked native pixels are first copied
			// into one.
			Marshal.Copy(iptr, rgbValues, 0, bytes);

			// The shell rewrites the buffer in place. It is told the byte length, the pixel width
			// and height, that rows run top-down, and the background as a packed ARGB value cast
			// to uint. The background color is the one the themed pixels are adjusted against.
			VsUIShell5.ThemeDIBits((uint)rgbValues.Length, rgbValues, (uint)result.Width, (uint)result.Height, true, (uint)backgroundColor.ToArgb());

			// Writes the themed bytes over the locked pixels. This has to happen while the lock is
			// still held, or the result never reaches the bitmap.
			Marshal.Copy(rgbValues, 0, iptr, bytes);

			// Releases the lock and commits the written pixels. Until then the bitmap cannot be
			// drawn or locked again.
			result.UnlockBits(bitmapData);

			return result;
		}

		/// <summary>
		/// Holds the shell service after its first successful lookup. It stays null until then.
		/// </summary>
		private static IVsUIShell5 _vsUIShell5;
		/// <summary>
		/// Lazily resolved shell interface used by CreateInvertedBitmap. Every access re-checks the
		/// UI thread before touching the global service provider.
		/// </summary>
		private static IVsUIShell5 VsUIShell5
		{
			get
			{
				// The global service provider is queried only from the UI thread, so the check
				// guards the first lookup as well as every later access.
				ThreadHelper.ThrowIfNotOnUIThread(nameof(VsUIShell5));
				// The `as` cast yields null when the returned service does not implement
				// IVsUIShell5. Because `??` treats null as missing, a null result is not cached
				// and the lookup is repeated on the next access.
				return _vsUIShell5 ?? (_vsUIShell5 = ServiceProvider.GlobalProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5);
			}
		}

		/// <summary>
		/// Maps the color constants to actual ones.
		/// </summary>
		/// <param name="control">Control to get color for.</param>
		/// <param name="element">Element on the control to get a color for.</param>
		/// <returns>A color of the current theme for the provided control and element.</returns>
		public static Color GetVsColor(ControlType control, ElementType element)
		{
			// Each control kind maps to exactly one lookup, and the element is passed through
			// unchanged, so a valid control with an element its lookup does not list still throws
			// from inside that lookup.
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
					case ControlType.DesignerPanel:
						return GetDesignerPanelColor(element);
					case ControlType.Panel:
						return GetPanelColor(element);
					case ControlType.GroupBox:
						return GetGroupBoxColor(element);
					case ControlType.Label:
						return GetLabelColor(element);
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
					// PanelBespoke shares the plain panel lookup, so it always returns the same
					// background, text and border as Panel.
					case ControlType.PanelBespoke:
						return GetPanelColor(element);
					case ControlType.PageThumbnail:
						return GetPageThumbnailColor(element);
					case ControlType.PageThumbnailSelected:
						return GetPageThumbnailSelectedColor(element);
					// PanelFTB also resolves through the plain panel lookup, giving three control
					// kinds identical colors.
					case ControlType.PanelFTB:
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
					// Any control kind without a case here, including values added to ControlType
					// later, fails with the offending value attached rather than falling back to a
					// default color.
					default:
						throw new ArgumentOutOfRangeException(nameof(control), control, null);
			}
		}

		/// <summary>
		/// Supports only Background and Text, taken from the tool window tab keys. The script
		/// editor gutter and tab buttons read the same two keys.
		/// </summary>
		private static Color GetActiveCaptionColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Maps Background, Text and Border to the theme's system button face, text and shadow
		/// keys. Line or other elements throw.
		/// </summary>
		private static Color GetButtonColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonFaceColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemButtonShadowColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Checked buttons have no text color here; only Background and Border are accepted, both
		/// from the command bar selected keys.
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
		/// Disabled buttons draw from the inactive caption and inactive border system keys for all
		/// three supported elements.
		/// </summary>
		private static Color GetButtonDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveCaptionColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveCaptionTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemInactiveBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Hover colors come from command bar mouse-over keys. The border shares
		/// CommandBarBorderColorKey with the pressed state, so hover and pressed differ only in
		/// background and text.
		/// </summary>
		private static Color GetButtonHoverColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseOverBackgroundBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextHoverColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Pressed buttons use the command bar mouse-down background and text keys, and the same
		/// border key as hover.
		/// </summary>
		private static Color GetButtonPressedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMouseDownBackgroundBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextMouseDownColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Check boxes are given only a Text color; asking for Background or Border throws. Label
		/// and RadioButton read the same caption text key.
		/// </summary>
		private static Color GetCheckBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// A disabled check box changes only its text, to the gray text system key.
		/// RadioButtonDisabled uses the identical mapping.
		/// </summary>
		private static Color GetCheckBoxDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemGrayTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Uses the combo box background, text and border keys. GetTextBoxColor reads exactly the
		/// same three keys, so text boxes and combo boxes stay visually matched.
		/// </summary>
		private static Color GetComboBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The disabled combo box keys here are duplicated in GetTextBoxDisabledColor. Editing one
		/// method does not change the other.
		/// </summary>
		private static Color GetComboBoxDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Popup items use the popup background key for both Background and Border, so an item's
		/// border blends into its fill.
		/// </summary>
		private static Color GetComboBoxItemColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxPopupBackgroundBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
					case ElementType.Border:
						// Border deliberately repeats the background key, so any drawn border is
						// invisible against the item.
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxPopupBackgroundBeginColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Hovered popup items take all three elements from the combo box mouse-over keys.
		/// </summary>
		private static Color GetComboBoxItemHoverColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverBackgroundBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Date/time pickers reuse the generic drop-down background, text and border keys rather
		/// than combo box keys.
		/// </summary>
		private static Color GetDateTimePickerColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The calendar title uses the drop-down mouse-down background for its fill and the
		/// drop-down glyph key for its text. Border is not supported.
		/// </summary>
		private static Color GetDateTimePickerCalendarTitleColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownMouseDownBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownGlyphColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Background matches GetPanelColor, but Text comes from the tool window tab text key
		/// instead of the panel text key. No Border is given.
		/// </summary>
		private static Color GetDesignerPanelColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.PanelGradientDarkColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Background and Border both come from the command shelf gradient begin key, so the group
		/// box border is drawn in its fill color, while text uses the panel text key.
		/// </summary>
		private static Color GetGroupBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.PanelTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Labels only ever ask for Text, which maps to the system caption text key.
		/// </summary>
		private static Color GetLabelColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Only a Background is supplied, from the command bar gradient begin key that the tool
		/// strip, tool strip panel and pressed menu items also use.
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
		/// Toolbar buttons in the layer list take the command bar mouse-over background and the
		/// selected border key. No Text mapping exists.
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
		/// List boxes share the command shelf background with group boxes but draw text with the
		/// tool window text key. Border is not supported.
		/// </summary>
		private static Color GetListBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Unlike the list box itself, items also accept Border, and it repeats the background key
		/// so item borders merge into the fill.
		/// </summary>
		private static Color GetListBoxItemolor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandShelfBackgroundGradientBeginColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Checked items use the system highlight pair, with Border equal to Background so the
		/// highlight reads as one solid block.
		/// </summary>
		private static Color GetListBoxItemCheckedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Thumbnails borrow tree view colors, and Border repeats the tree view background key so
		/// an unselected thumbnail shows no visible frame.
		/// </summary>
		private static Color GetPageThumbnailColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected thumbnails use the active selected-item tree view keys. Border is not mapped,
		/// so only Background and Text work.
		/// </summary>
		private static Color GetPageThumbnailSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Sidebar headers take the file tab background and text keys.
		/// </summary>
		private static Color GetSidebarHeaderColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.FileTabBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.FileTabTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Shared by three control kinds in GetVsColor. Background uses the same dark panel
		/// gradient key as the designer panel, and a real panel border key is supplied.
		/// </summary>
		private static Color GetPanelColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.PanelGradientDarkColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.PanelTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.PanelBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// A separator needs only one color, exposed as Background from the panel separator key.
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
		/// Radio buttons mirror check boxes: Text only, from the system caption text key.
		/// </summary>
		private static Color GetRadioButtonColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemCaptionTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Disabled radio buttons take gray text, the same key as disabled check boxes.
		/// </summary>
		private static Color GetRadioButtonDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemGrayTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The ruler is the only lookup here that accepts Line. Line and Border both read the
		/// scroll bar border key, and text uses the pressed-thumb border key.
		/// </summary>
		private static Color GetRulerColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbPressedBorderColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBorderColorKey);
					case ElementType.Line:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The inner ruler area uses the scroll bar thumb background, which GetTrackBarColor also
		/// uses for its background.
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
		/// Background follows the theme, but Border returns a Windows system color instead of a
		/// theme key. That border therefore does not change when the Visual Studio theme changes.
		/// </summary>
		private static Color GetRulerOuterColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarBackgroundColorKey);
					case ElementType.Border:
						// SystemColors reads the operating system palette, so this value tracks
						// Windows display settings rather than VSColorTheme.
						return SystemColors.ControlDarkDark;
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Text boxes are themed exactly like combo boxes; all three supported elements read combo
		/// box keys.
		/// </summary>
		private static Color GetTextBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Disabled text boxes reuse the disabled combo box keys for background, text and border.
		/// </summary>
		private static Color GetTextBoxDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Tree views expose Background and Text only, from the tree view background pair that page
		/// thumbnails also use.
		/// </summary>
		private static Color GetTreeViewColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.BackgroundTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected nodes use the active selected-item pair, the same two keys as selected
		/// thumbnails, layer list selections and selected tablix groups.
		/// </summary>
		private static Color GetTreeViewSelectedNodeColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The viewer needs only a background, read from the project designer tab gradient end key.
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
		/// The idle arrow of a tool strip combo box matches the combo box itself: its background
		/// and text keys.
		/// </summary>
		private static Color GetToolStripComboBoxArrowColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The checked arrow takes the combo box button mouse-down background and the mouse-down
		/// glyph key as its Text color.
		/// </summary>
		private static Color GetToolStripComboBoxArrowCheckedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxButtonMouseDownBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseDownGlyphColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The disabled arrow reads the disabled combo box background and text keys.
		/// </summary>
		private static Color GetToolStripComboBoxArrowDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The hovered arrow uses combo box button mouse-over background and the mouse-over glyph
		/// key.
		/// </summary>
		private static Color GetToolStripComboBoxArrowHoverColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxButtonMouseOverBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxMouseOverGlyphColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Hovering a disabled arrow returns exactly the same colors as the plain disabled arrow,
		/// so hover causes no visible change while disabled.
		/// </summary>
		private static Color GetToolStripComboBoxArrowHoverDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ComboBoxDisabledTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Only a border is defined for a checked tool strip combo box, from the command bar
		/// mouse-down border key.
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
		/// The disabled tool strip combo box border reuses the command bar menu border key, which
		/// the tool strip drop-down also uses for its border.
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
		/// The hover border matches the selected border key used by checked buttons and selected
		/// tool strip buttons.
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
		/// The script editor gutter is colored like the active caption, from the tool window tab
		/// gradient begin and text keys.
		/// </summary>
		private static Color GetScriptEditorGutterColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Highlighted rendering uses the system highlight pair, the same keys as checked list box
		/// items without the Border mapping.
		/// </summary>
		private static Color GetControlRenderingHighlightColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Plain window rendering takes the system window background and window text keys.
		/// </summary>
		private static Color GetControlRenderingWindowColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemWindowColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemWindowTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The layer list frame uses tool window background and text, plus the floating frame key
		/// for its border.
		/// </summary>
		private static Color GetLayerListColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowFloatingFrameColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Cells repeat the list's background and text keys but offer no Border.
		/// </summary>
		private static Color GetLayerListCellColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected cells switch to the active selected-item tree view keys.
		/// </summary>
		private static Color GetLayerListCellSelectedlColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Header cells take their background from HeaderColors rather than EnvironmentColors, and
		/// their text from the active command bar text key.
		/// </summary>
		private static Color GetLayerListHeaderCellColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(HeaderColors.DefaultColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextActiveColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected header cells use the same selected-item keys as selected cells, so selection
		/// looks the same in the header and body.
		/// </summary>
		private static Color GetLayerListHeaderCellSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The theme color is read before the switch, so even an unsupported element performs the
		/// lookup before throwing. Only Background is returned, as a darkened drag-handle color.
		/// </summary>
		private static Color GetTablixGroupButtonHoverColor(ElementType element)
		{
			var themedColor = VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
			switch (element)
			{
					case ElementType.Background:
						// ControlPaint.Dark always returns a darker shade; a second argument of 0
						// gives its lightest darkening step, which sets hover apart from the plain
						// dynamic background.
						return ControlPaint.Dark(themedColor, 0f);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Pressed uses the same drag-handle base as hover. The larger darkening factor means
		/// pressed always renders darker than hover for any theme.
		/// </summary>
		private static Color GetTablixGroupButtonPressedColor(ElementType element)
		{
			var themedColor = VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
			switch (element)
			{
					case ElementType.Background:
						// 0.3 moves the shade about a third of the way from the dark step toward
						// the darkest one, so pressed sits between hover and the maximum darkness.
						return ControlPaint.Dark(themedColor, .3f);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Dynamic groups use the undarkened drag-handle color, which the hover and pressed states
		/// darken from, with the selected command bar text key for text.
		/// </summary>
		private static Color GetTablixGroupDynamicColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextSelectedColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selection overrides the group kind: dynamic and static groups both use the active
		/// selected-item tree view pair when selected.
		/// </summary>
		private static Color GetTablixGroupDynamicSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected-group hover darkens the system highlight color rather than the drag handle.
		/// This keeps it tied to the selection color and not to the unselected group color.
		/// </summary>
		private static Color GetTablixGroupSelectedButtonHoverColor(ElementType element)
		{
			var themedColor = VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
			switch (element)
			{
					case ElementType.Background:
						// As with unselected hover, a factor of 0 gives the first darker step of
						// the highlight.
						return ControlPaint.Dark(themedColor, 0f);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The selected pressed state darkens the highlight further, with the same 0.3 factor as
		/// the unselected pressed state.
		/// </summary>
		private static Color GetTablixGroupSelectedButtonPressedColor(ElementType element)
		{
			var themedColor = VSColorTheme.GetThemedColor(EnvironmentColors.SystemHighlightColorKey);
			switch (element)
			{
					case ElementType.Background:
						// With the larger factor, the selected pressed shade is always darker than
						// the selected hover shade.
						return ControlPaint.Dark(themedColor, .3f);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Static groups use the split button separator key as background, giving them a different
		/// fill from dynamic groups.
		/// </summary>
		private static Color GetTablixGroupStaticColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarSplitButtonSeparatorColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextHoverOverSelectedColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Identical mapping to the selected dynamic group; changing one does not change the other
		/// because each lives in its own method.
		/// </summary>
		private static Color GetTablixGroupStaticSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(TreeViewColors.SelectedItemActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Tab buttons share the active caption's tool window tab keys.
		/// </summary>
		private static Color GetTabButtonColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Returns the two fixed colors declared at the end of the class instead of theme keys, so
		/// disabled tab buttons look the same under every theme.
		/// </summary>
		private static Color GetTabButtonDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return WrongBackColor;
					case ElementType.Text:
						return WrongTextColor;
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Hovered tabs use the tool window tab mouse-over background and text keys.
		/// </summary>
		private static Color GetTabButtonHoverColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverBackgroundBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabMouseOverTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Selected tabs use the selected tab background and the selected active text key.
		/// </summary>
		private static Color GetTabButtonSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabSelectedTabColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowTabSelectedActiveTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The tab control exposes only a border, from the tool window tab border key.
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
		/// Hover and selected tab controls both return the mouse-over border key, so the two states
		/// cannot be told apart by border color.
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
		/// Same key as GetTabControlHoverColor, as noted there.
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
		/// Menus expose only a Border color. A brush key is passed to GetThemedColor here, as in
		/// several tool strip lookups below.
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
		/// The submenu arrow is returned as a Background color, read from the submenu glyph key.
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
		/// Pressed menu items take the command bar gradient begin key, the same background as the
		/// tool strip itself.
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
		/// Selected menu items use the mouse-over background and the menu item mouse-over border
		/// key.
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
		/// The tool strip background matches the layer list toolbar and tool strip panel, with the
		/// command bar shadow key as border.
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
		/// The active hover state uses the menu background gradient key, which differs from the
		/// inactive hover's mouse-over key.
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
		/// The inactive hover state uses the mouse-over background key shared with hovered buttons
		/// and selected menu items.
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
		/// Selected tool strip buttons match checked buttons exactly, from the command bar selected
		/// keys.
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
		/// Background and Text use brush keys while Border uses a color key, and all three go
		/// through GetThemedColor.
		/// </summary>
		private static Color GetToolStripDropDownColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarTextActiveBrushKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Checked drop-down items supply only a Background, from the selected icon key.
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
		/// Checked items under the mouse switch to the hover-over-selected icon key.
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
		/// Disabled drop-down items use the drop-down disabled background and text keys.
		/// </summary>
		private static Color GetToolStripDropDownDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The image margin of a drop-down takes its single color from the menu icon background
		/// brush key.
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
		/// Selected drop-down items take the menu item mouse-over background and text keys.
		/// </summary>
		private static Color GetToolStripDropDownSelectedColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The grip's Background is the drag-handle shadow and its Text is the drag handle itself,
		/// so the grip dots and their shadow come from two related keys.
		/// </summary>
		private static Color GetToolStripGripColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleShadowColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarDragHandleColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Plain tool strip items provide only a Text color, from the system menu text key.
		/// </summary>
		private static Color GetToolStripItemColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemMenuTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Disabled items use disabled drop-down text and a Border equal to the menu background, so
		/// their border blends with the menu.
		/// </summary>
		private static Color GetToolStripItemDisabledColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.DropDownDisabledTextColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Menu items take text from the mouse-over text brush key and, like disabled items, a
		/// border equal to the menu background.
		/// </summary>
		private static Color GetToolStripMenuItemColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuItemMouseOverTextBrushKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginBrushKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The tool strip panel shares the tool strip's gradient begin background.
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
		/// The overflow button background comes from the command bar options background key.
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
		/// Background reads the menu separator brush key and Text reads the toolbar separator key,
		/// giving separate colors for menu and toolbar separators.
		/// </summary>
		private static Color GetToolStripSeparatorColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuSeparatorBrushKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarToolBarSeparatorColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Tool strip text boxes use the menu background gradient and the system menu text key.
		/// </summary>
		private static Color GetToolStripTextBoxColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.CommandBarMenuBackgroundGradientBeginColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.SystemMenuTextColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// A selected tool strip text box defines only a Border, taken from a mouse-down background
		/// key.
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
		/// The track bar is drawn with scroll bar thumb keys for background, glyph text and border.
		/// </summary>
		private static Color GetTrackBarColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbGlyphColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// Hovered track bars mix thumb mouse-over, pressed arrow glyph and glyph mouse-over border
		/// keys.
		/// </summary>
		private static Color GetTrackBarHoverColor(ElementType element)
		{
			switch (element)
			{
					case ElementType.Background:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbMouseOverBackgroundColorKey);
					case ElementType.Text:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarArrowGlyphPressedColorKey);
					case ElementType.Border:
						return VSColorTheme.GetThemedColor(EnvironmentColors.ScrollBarThumbGlyphMouseOverBorderColorKey);
					default:
						throw new ArgumentOutOfRangeException(nameof(element), element, null);
			}
		}

		/// <summary>
		/// The track line needs one color, exposed as Background from the thumb mouse-over border
		/// key.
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

		#region WrongThemeData

		/// <summary>
		/// A fixed color returned by GetTabButtonDisabledColor for Background. Being readonly and
		/// not theme-based, it is the same under every theme.
		/// </summary>
		private static readonly Color WrongBackColor = Color.Red;
		/// <summary>
		/// A fixed color returned by GetTabButtonDisabledColor for Text, independent of the active
		/// theme.
		/// </summary>
		private static readonly Color WrongTextColor = Color.DarkRed;
		#endregion
	}
}
