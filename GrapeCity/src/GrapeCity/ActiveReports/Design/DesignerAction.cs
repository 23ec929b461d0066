using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates the actions that can be executed in the designer.
	/// </summary>
	public enum DesignerAction
	{
		/// <summary>Opens a report file.</summary>
		FileOpen = 0,
		/// <summary>Saves the report file.</summary>
		FileSave = 1,
		/// <summary>Opens report settings.</summary>
		ReportSettings = 2,
		/// <summary>Cuts the selection.</summary>
		EditCut = 3,
		/// <summary>Pastes from the clipboard.</summary>
		EditPaste = 4,
		/// <summary>Copies the selection.</summary>
		EditCopy = 5,
		/// <summary>Undoes the last change.</summary>
		EditUndo = 6,
		/// <summary>Redoes the last undone change.</summary>
		EditRedo = 7,
		/// <summary>Deletes the selection.</summary>
		EditDelete = 8,
		/// <summary>Inserts report header and footer.</summary>
		InsertReportHF = 9,
		/// <summary>Inserts page header and footer.</summary>
		InsertPageHF = 10,
		/// <summary>Inserts group header and footer.</summary>
		InsertGroupHF = 11,
		/// <summary>Reorders groups.</summary>
		ReorderGroups = 12,
		/// <summary>Inserts a field into RTF text.</summary>
		InsertRTFField = 13,
		/// <summary>Opens the data source setup.</summary>
		DataSourceSetup = 14,
		/// <summary>Toggles the grid view.</summary>
		ToggleViewGrid = 15,
		/// <summary>Changes the grid mode.</summary>
		GridMode = 16,
		/// <summary>Toggles dimension lines.</summary>
		ToggleDimensionLines = 17,
		/// <summary>Edits the script.</summary>
		EditScript = 18,
		/// <summary>Toggles snap to grid.</summary>
		ToggleSnapToGrid = 19,
		/// <summary>Toggles snap to lines.</summary>
		ToggleSnapToLines = 20,
		/// <summary>Aligns controls to the left.</summary>
		FormatAlignLeft = 21,
		/// <summary>Aligns controls to the right.</summary>
		FormatAlignRight = 22,
		/// <summary>Aligns controls to the center.</summary>
		FormatAlignCenter = 23,
		/// <summary>Aligns controls to the top.</summary>
		FormatAlignTop = 24,
		/// <summary>Aligns controls to the middle.</summary>
		FormatAlignMiddle = 25,
		/// <summary>Aligns controls to the bottom.</summary>
		FormatAlignBottom = 26,
		/// <summary>Aligns controls to the grid.</summary>
		FormatAlignToGrid = 27,
		/// <summary>Centers controls horizontally.</summary>
		FormatCenterHorizontally = 28,
		/// <summary>Centers controls vertically.</summary>
		FormatCenterVertically = 29,
		/// <summary>Makes controls the same width.</summary>
		FormatSizeSameWidth = 30,
		/// <summary>Makes controls the same height.</summary>
		FormatSizeSameHeight = 31,
		/// <summary>Makes controls the same size.</summary>
		FormatSizeBoth = 32,
		/// <summary>Makes vertical spacing equal.</summary>
		FormatSpaceEquallyVertical = 33,
		/// <summary>Increases vertical spacing.</summary>
		FormatSpaceIncreaseVertical = 34,
		/// <summary>Decreases vertical spacing.</summary>
		FormatSpaceDecreaseVertical = 35,
		/// <summary>Makes horizontal spacing equal.</summary>
		FormatSpaceEquallyHorizontal = 36,
		/// <summary>Increases horizontal spacing.</summary>
		FormatSpaceIncreaseHorizontal = 37,
		/// <summary>Decreases horizontal spacing.</summary>
		FormatSpaceDecreaseHorizontal = 38,
		/// <summary>Removes horizontal spacing.</summary>
		FormatSpaceRemoveHorizontal = 39,
		/// <summary>Removes vertical spacing.</summary>
		FormatSpaceRemoveVertical = 40,
		/// <summary>Brings controls to front.</summary>
		FormatOrderBringToFront = 41,
		/// <summary>Sends controls to back.</summary>
		FormatOrderSendToBack = 42,
		/// <summary>Locks controls.</summary>
		FormatLockControls = 43,
		/// <summary>Sets the style.</summary>
		FormatStyle = 44,
		/// <summary>Sets the font name.</summary>
		FormatFontName = 45,
		/// <summary>Sets the font size.</summary>
		FormatFontSize = 46,
		/// <summary>Toggles bold font.</summary>
		FormatFontBold = 47,
		/// <summary>Toggles italic font.</summary>
		FormatFontItalic = 48,
		/// <summary>Toggles underlined font.</summary>
		FormatFontUnderline = 49,
		/// <summary>Aligns text to the left.</summary>
		FormatTextAlignLeft = 50,
		/// <summary>Aligns text to the center.</summary>
		FormatTextAlignCenter = 51,
		/// <summary>Aligns text to the right.</summary>
		FormatTextAlignRight = 52,
		/// <summary>Justifies text.</summary>
		FormatTextAlignJustify = 53,
		/// <summary>Aligns text to the top.</summary>
		FormatTextAlignTop = 54,
		/// <summary>Aligns text to the middle.</summary>
		FormatTextAlignMiddle = 55,
		/// <summary>Aligns text to the bottom.</summary>
		FormatTextAlignBottom = 56,
		/// <summary>Sets the fore color.</summary>
		FormatForeColor = 57,
		/// <summary>Sets the back color.</summary>
		FormatBackColor = 58,
		/// <summary>Sets the line style.</summary>
		FormatLineStyle = 59,
		/// <summary>Sets the line color.</summary>
		FormatLineColor = 60,
		/// <summary>Sets the border.</summary>
		FormatBorder = 61,
		/// <summary>Toggles RTF bullets.</summary>
		FormatRTFBullets = 62,
		/// <summary>Increases RTF indent.</summary>
		FormatRTFIndent = 63,
		/// <summary>Decreases RTF indent.</summary>
		FormatRTFOutdent = 64,
		/// <summary>Edits an OLE object.</summary>
		EditOleObject = 65,
		/// <summary>Enables the chart wizard.</summary>
		EnableChartWizard = 66,
		/// <summary>Switches to the designer.</summary>
		EditDesigner = 67,
		/// <summary>Switches to the preview.</summary>
		EditPreview = 68,
		/// <summary>Opens the output format dialog.</summary>
		OpenOutputFormatDialog = 69,
		/// <summary>Sizes controls to the grid.</summary>
		FormatSizeToGrid = 70,
		/// <summary>Creates a new report.</summary>
		NewReport = 71,
		/// <summary>Selects all.</summary>
		SelectAll = 72,
		/// <summary>Zooms in.</summary>
		ZoomIn = 73,
		/// <summary>Zooms out.</summary>
		ZoomOut = 74,
		/// <summary>Zooms to actual size.</summary>
		ZoomActual = 75,
		/// <summary>Sets the zoom value.</summary>
		ZoomValue = 76,
		/// <summary>Removes all borders.</summary>
		BordersNone = 77,
		/// <summary>Sets all borders.</summary>
		BordersAll = 78,
		/// <summary>Sets the top border.</summary>
		BorderTop = 79,
		/// <summary>Sets the bottom border.</summary>
		BorderBottom = 80,
		/// <summary>Sets the left border.</summary>
		BorderLeft = 81,
		/// <summary>Sets the right border.</summary>
		BorderRight = 82,
		/// <summary>Brings items to front.</summary>
		FormatBringToFront = 83,
		/// <summary>Sends items to back.</summary>
		FormatSendToBack = 84,
		/// <summary>Opens report parameters.</summary>
		ReportParams = 85,
		/// <summary>Opens report slicers.</summary>
		ReportSlicers = 86,
		/// <summary>Opens report parts.</summary>
		ReportParts = 87,
		/// <summary>Opens report images.</summary>
		ReportImages = 88,
		/// <summary>Opens report properties.</summary>
		ReportProperties = 89,
		/// <summary>Sets the master report.</summary>
		SetMasterReport = 90,
		/// <summary>Toggles the page header.</summary>
		PageHeader = 92,
		/// <summary>Toggles the page footer.</summary>
		PageFooter = 93,
		/// <summary>Toggles the report section.</summary>
		ReportSection = 94,
		/// <summary>Converts to a master report.</summary>
		ConvertToMaster = 95,
		/// <summary>Converts to a multi-section report.</summary>
		[Obsolete("This DesignerAction should not be used and will be removed in a future release.")]
		ConvertToMultiSection = 96,
		/// <summary>Sets the select mouse mode.</summary>
		MouseModeSelect = 97,
		/// <summary>Sets the pan mouse mode.</summary>
		MouseModePan = 98,
		/// <summary>Opens the fore color dialog.</summary>
		ForeColorDlg = 99,
		/// <summary>Opens the back color dialog.</summary>
		BackColorDlg = 100,
		/// <summary>Sets the heading level.</summary>
		HeadingLevel = 101,
		/// <summary>Adds a layer.</summary>
		AddLayer = 102,
		/// <summary>Deletes a layer.</summary>
		DeleteLayer = 103,
		/// <summary>Sends a layer to back.</summary>
		LayerSendToBack = 104,
		/// <summary>Brings a layer to front.</summary>
		LayerBringToFront = 105,
		/// <summary>Sets the active layer.</summary>
		LayerSetActive = 106,
		/// <summary>Opens the style sheet editor.</summary>
		StyleSheetEditor = 107,
		/// <summary>Opens chart customization.</summary>
		OpenChartCustomize = 108,
		/// <summary>Opens the chart wizard.</summary>
		OpenChartWizard = 109,
		/// <summary>Sets the mouse mode to marquee zoom.</summary>
		MouseModeMarqueeZoom = 110,
		/// <summary>Opens the table wizard.</summary>
		OpenTableWizard = 111,
		/// <summary>Opens the tablix wizard.</summary>
		OpenTablixWizard = 112,
		/// <summary>Opens the data region wizard.</summary>
		OpenDataRegionWizard = 113,
		/// <summary>Opens the report's query designer.</summary>
		ReportQueryDesigner = 114,
		/// <summary>Opens the charts sample.</summary>
		OpenChartsSample = 115,
		/// <summary>Opens the gauges sample.</summary>
		OpenGaugesSample = 116
	}
}
