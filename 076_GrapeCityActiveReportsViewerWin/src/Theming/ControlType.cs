namespace GrapeCity.ActiveReports.Viewer.Win.Theming
{
	using System.ComponentModel;

	/// <summary>
	/// Defines the supported controls.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ControlType
	{
		/// <summary>
		/// The active caption.
		/// </summary>
		ActiveCaption,

		/// <summary>
		/// Normal Button.
		/// </summary>
		Button,

		/// <summary>
		/// A checked button.
		/// </summary>
		ButtonChecked,

		/// <summary>
		/// Disabled button.
		/// </summary>
		ButtonDisabled,

		/// <summary>
		/// A hovered button.
		/// </summary>
		ButtonHover,

		/// <summary>
		/// A pressed button.
		/// </summary>
		ButtonPressed,

		/// <summary>
		/// Default checkbox.
		/// </summary>
		CheckBox,

		/// <summary>
		/// A disabled checkbox.
		/// </summary>
		CheckBoxDisabled,

		/// <summary>
		/// Default combobox.
		/// </summary>
		ComboBox,

		/// <summary>
		/// A disabled combobox.
		/// </summary>
		ComboBoxDisabled,

		/// <summary>
		/// A combobox item.
		/// </summary>
		ComboBoxItem,

		/// <summary>
		/// The hovered combobox item.
		/// </summary>
		ComboBoxItemHover,

		/// <summary>
		/// A datetimepicker.
		/// </summary>
		DateTimePicker,

		/// <summary>
		/// The datetimepicker calendar title.
		/// </summary>
		DateTimePickerCalendarTitle,

		/// <summary>
		/// A designer panel.
		/// </summary>
		DesignerPanel,

		/// <summary>
		/// The designer surface.
		/// </summary>
		DesignerSurface,

		/// <summary>
		/// A groupbox.
		/// </summary>
		GroupBox,

		/// <summary>
		/// A label.
		/// </summary>
		Label,

		/// <summary>
		/// The layer list toolbar.
		/// </summary>
		LayerListToolbar,

		/// <summary>
		/// The layer list toolbar button.
		/// </summary>
		LayerListToolbarButton,

		/// <summary>
		/// A listbox.
		/// </summary>
		ListBox,

		/// <summary>
		/// A listbox item.
		/// </summary>
		ListBoxItem,

		/// <summary>
		/// A checked listbox item.
		/// </summary>
		ListBoxItemChecked,

		/// <summary>
		/// A page designer panel.
		/// </summary>
		PageDesignerPanel,

		/// <summary>
		/// A page thumbnail.
		/// </summary>
		PageThumbnail,

		/// <summary>
		/// A selected page thumbnail.
		/// </summary>
		PageThumbnailSelected,

		/// <summary>
		/// A panel.
		/// </summary>
		Panel,

		/// <summary>
		/// A panel separator.
		/// </summary>
		PanelSeparator,

		/// <summary>
		/// A radiobutton.
		/// </summary>
		RadioButton,

		/// <summary>
		/// A disabled radiobutton.
		/// </summary>
		RadioButtonDisabled,

		/// <summary>
		/// A ruler.
		/// </summary>
		Ruler,

		/// <summary>
		/// The ruler inner part.
		/// </summary>
		RulerInner,

		/// <summary>
		/// The ruler outer part.
		/// </summary>
		RulerOuter,

		/// <summary>
		/// A textbox.
		/// </summary>
		TextBox,

		/// <summary>
		/// A disabled textbox.
		/// </summary>
		TextBoxDisabled,

		/// <summary>
		/// A treeview.
		/// </summary>
		TreeView,

		/// <summary>
		/// The selected node treeview.
		/// </summary>
		TreeViewSelectedNode,

		/// <summary>
		/// Controls the appearance of the document preview panel and toolbar.
		/// </summary>
		Viewer,

		/// <summary>
		/// An arrow part of the ToolStripComponBox.
		/// </summary>
		ToolStripComboBoxArrow,

		/// <summary>
		/// A ToolStripComboBoxArrow that is checked.
		/// </summary>
		ToolStripComboBoxArrowChecked,

		/// <summary>
		/// A disabled ToolStripComboBoxArrow.
		/// </summary>
		ToolStripComboBoxArrowDisabled,

		/// <summary>
		/// A hovered ToolStripComboBoxArrow.
		/// </summary>
		ToolStripComboBoxArrowHover,

		/// <summary>
		/// A disabled hovered ToolStripComboBoxArrow.
		/// </summary>
		ToolStripComboBoxArrowHoverDisabled,

		/// <summary>
		/// A checked ToolStripComboBox.
		/// </summary>
		ToolStripComboBoxChecked,

		/// <summary>
		/// A disabled ToolStripComboBox.
		/// </summary>
		ToolStripComboBoxDisabled,

		/// <summary>
		/// A hovered ToolStripComboBox.
		/// </summary>
		ToolStripComboBoxHover,

		/// <summary>
		/// A custom gutter for Scintilla control.
		/// </summary>
		ScriptEditorGutter,

		/// <summary>
		/// A custom highlight for Scintilla control.
		/// </summary>
		ControlRenderingHighlight,

		/// <summary>
		/// A custom element bounding box for Scintilla control.
		/// </summary>
		ControlRenderingWindow,

		/// <summary>
		/// A control that displays hierarchy of items, a container for LayerListCell and LayerListHeaderCell.
		/// </summary>
		LayerList,

		/// <summary>
		/// A control in LayerList.
		/// </summary>
		LayerListCell,

		/// <summary>
		/// A selected LayerListCell.
		/// </summary>
		LayerListCellSelected,

		/// <summary>
		/// A group control in the LayerList.
		/// </summary>
		LayerListHeaderCell,

		/// <summary>
		/// A selected grouping item in the LayerList.
		/// </summary>
		LayerListHeaderCellSelected,

		/// <summary>
		/// A hovered group button in the Data Grid.
		/// </summary>
		TablixGroupButtonHover,

		/// <summary>
		/// A pressed group button in the Data Grid.
		/// </summary>
		TablixGroupButtonPressed,

		/// <summary>
		/// A dynamic group in the Data Grid.
		/// </summary>
		TablixGroupDynamic,

		/// <summary>
		/// A selected dynamic group in the Data Grid.
		/// </summary>
		TablixGroupDynamicSelected,

		/// <summary>
		/// A selected hovered button of group in the Data Grid.
		/// </summary>
		TablixGroupSelectedButtonHover,

		/// <summary>
		/// A selected pressed button of group in the Data Grid.
		/// </summary>
		TablixGroupSelectedButtonPressed,

		/// <summary>
		/// A static group in the Data Grid.
		/// </summary>
		TablixGroupStatic,

		/// <summary>
		/// A selected static group in the Data Grid.
		/// </summary>
		TablixGroupStaticSelected,

		/// <summary>
		/// A tab-button control.
		/// </summary>
		TabButton,

		/// <summary>
		/// A disabled tab-button.
		/// </summary>
		TabButtonDisabled,

		/// <summary>
		/// A hovered tab-button.
		/// </summary>
		TabButtonHover,

		/// <summary>
		/// A selected tab-button.
		/// </summary>
		TabButtonSelected,

		/// <summary>
		/// A tab-control.
		/// </summary>
		TabControl,

		/// <summary>
		/// A hovered tab-control.
		/// </summary>
		TabControlHover,

		/// <summary>
		/// A selected tab-control.
		/// </summary>
		TabControlSelected,

		/// <summary>
		/// A menu.
		/// </summary>
		Menu,

		/// <summary>
		/// An arrow of the selected or pressed MenuItem.
		/// </summary>
		MenuItemArrow,
		
		/// <summary>
		/// A pressed MenuItem.
		/// </summary>
		MenuItemPressed,

		/// <summary>
		/// A selected MenuItem.
		/// </summary>
		MenuItemSelected,

		/// <summary>
		/// A ToolStrip.
		/// </summary>
		ToolStrip,

		/// <summary>
		/// A hovered button of ToolStrip in active state.
		/// </summary>
		ToolStripButtonHoverActive,

		/// <summary>
		/// A hovered button of ToolStrip in not active state.
		/// </summary>
		ToolStripButtonHoverInactive,

		/// <summary>
		/// A selected button of ToolStrip.
		/// </summary>
		ToolStripButtonSelected,

		/// <summary>
		/// A dropdown of ToolStrip.
		/// </summary>
		ToolStripDropDown,

		/// <summary>
		/// A checked dropdown of ToolStrip.
		/// </summary>
		ToolStripDropDownChecked,

		/// <summary>
		/// A checked selected dropdown of ToolStrip.
		/// </summary>
		ToolStripDropDownCheckedSelected,

		/// <summary>
		/// A disabled dropdown of ToolStrip.
		/// </summary>
		ToolStripDropDownDisabled,
		
		/// <summary>
		/// A dropdown image margin of ToolStrip.
		/// </summary>
		ToolStripDropDownImageMargin,
		
		/// <summary>
		/// A selected dropdown of ToolStrip.
		/// </summary>
		ToolStripDropDownSelected,

		/// <summary>
		/// A grip on ToolStrip.
		/// </summary>
		ToolStripGrip,
		
		/// <summary>
		/// An item on ToolStrip.
		/// </summary>
		ToolStripItem,

		/// <summary>
		/// A disabled item on ToolStrip.
		/// </summary>
		ToolStripItemDisabled,

		/// <summary>
		/// A menu ToolStrip item.
		/// </summary>
		ToolStripMenuItem,

		/// <summary>
		/// A panel of ToolStrip.
		/// </summary>
		ToolStripPanel,

		/// <summary>
		/// An overflow button of ToolStripPanel.
		/// </summary>
		ToolStripPanelOverflowButton,

		/// <summary>
		/// A separator of ToolStrip.
		/// </summary>
		ToolStripSeparator,

		/// <summary>
		/// A textbox of ToolStrip.
		/// </summary>
		ToolStripTextBox,

		/// <summary>
		/// A selected textbox of ToolStrip.
		/// </summary>
		ToolStripTextBoxSelected,

		/// <summary>
		/// A trackbar.
		/// </summary>
		TrackBar,
		
		/// <summary>
		/// A hovered trackbar.
		/// </summary>
		TrackBarHover,

		/// <summary>
		/// A trackbar line.
		/// </summary>
		TrackBarLine,

		/// <summary>
		/// A header of a sidebar window.
		/// </summary>
		SidebarHeader,

		// The designer's controls: tree view items, the zoom slider's filled part, the field list's
		// assigned items, other layer list parts and the group hierarchy view's items and buttons.
		TreeViewItem,
		TrackBarHighlight,
		Assignment,
		Other,
		HierarchyViewDynamicItem,
		HierarchyViewDynamicSelectedItem,
		HierarchyViewStaticItem,
		HierarchyViewStaticSelectedItem,
		HierarchyViewDynamicItemButton,
		HierarchyViewDynamicItemPressedButton,
		HierarchyViewDynamicSelectedItemButton,
		HierarchyViewDynamicSelectedItemPressedButton,
		// The Visual Studio theme's colour mapper (016 Theming/ColorHelper) paints these as panels.
		Form,
		PropertyTable,

		// 007's ComboBoxEx names its enabled and disabled box so; 004's version of it names ComboBox and ComboBoxDisabled.
		BaseEnabled = ComboBox,
		BaseDisabled = ComboBoxDisabled
	}
}
