namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	// Written for the build: the dialogs' string resource class is in no file of the tree; the strings its callers read
	// (the section designer's dialogs and settings sheets, the JSON connection string editor), in English.
	internal static class Resources
	{
		internal static string DatasourceDialog_Text => "Report Data Source";

		internal static string DatasourceDialog_bnOkText => "OK";

		internal static string DatasourceDialog_bnCancelText => "Cancel";

		internal static string DatasourceDialog_btnOleBuildConnectionText => "Build...";

		internal static string DatasourceDialog_btnSqlBuildConnectionText => "Build...";

		internal static string DatasourceDialog_btnVQDText => "Query Designer...";

		internal static string DatasourceDialog_customPageText => "Custom";

		internal static string DatasourceDialog_customProvidersText => "Data Provider:";

		internal static string DatasourceDialog_customConnectionLabelText => "Connection String:";

		internal static string DatasourceDialog_customQueryLabelText => "Query:";

		internal static string DatasourceDialog_customTimeoutLabelText => "Query Timeout:";

		internal static string DatasourceDialog_odbcConnectionLabelText => "Connection String:";

		internal static string DatasourceDialog_odbcQueryLabelText => "Query:";

		internal static string DatasourceDialog_odbcTimeoutLabelText => "Query Timeout:";

		internal static string DatasourceDialog_oleConnectionLabelText => "Connection String:";

		internal static string DatasourceDialog_oleQueryLabelText => "Query:";

		internal static string DatasourceDialog_oleTimeoutLabelText => "Query Timeout:";

		internal static string DatasourceDialog_sqlConnectionLabelText => "Connection String:";

		internal static string DatasourceDialog_sqlQueryLabelText => "Query:";

		internal static string DatasourceDialog_sqlTimeoutLabelText => "Query Timeout:";

		internal static string DatasourceDialog_unboundPageText => "Unbound";

		internal static string DatasourceDialog_unboundDescriptionText => "The report is not bound to a data source: its data comes from code.";

		internal static string DatasourceDialog_xmlFileLabelText => "File URL:";

		internal static string DatasourceDialog_xmlRecordsetLabelText => "Recordset Pattern:";

		internal static string JsonConnectionStringEditorForm_Text => "JSON Connection String";

		internal static string JsonConnectionStringEditorForm_TestRequest => "Test Request";

		internal static string JsonConnectionStringEditorForm_buttonOkText => "OK";

		internal static string JsonConnectionStringEditorForm_buttonCancelText => "Cancel";

		internal static string JsonConnectionStringEditorForm_buttonAddHeaderText => "Add";

		internal static string JsonConnectionStringEditorForm_buttonDeleteHeaderText => "Delete";

		internal static string JsonConnectionStringEditorForm_buttonOpenJsonFileText => "...";

		internal static string JsonConnectionStringEditorForm_headerNameHeaderText => "Name";

		internal static string JsonConnectionStringEditorForm_headerValueHeaderText => "Value";

		internal static string JsonConnectionStringEditorForm_labelFilePathText => "File path or URL:";

		internal static string JsonConnectionStringEditorForm_labelHttpHeadersText => "HTTP headers:";

		internal static string JsonConnectionStringEditorForm_labelHttpMethodText => "HTTP method:";

		internal static string JsonConnectionStringEditorForm_labelRequestBodyText => "Request body:";

		internal static string ReportSettingsDlg_Text => "Report Settings";

		internal static string ReportSettingsDlg_btnOkText => "OK";

		internal static string ReportSettingsDlg_btnCancelText => "Cancel";

		internal static string CsvConnectionStringEditorForm_Text => "CSV Connection String";

		internal static string CsvConnectionStringEditorForm_buttonAddColumnText => "Add";

		internal static string CsvConnectionStringEditorForm_buttonCancelText => "Cancel";

		internal static string CsvConnectionStringEditorForm_buttonDeleteColumnText => "Delete";

		internal static string CsvConnectionStringEditorForm_buttonGetFromPreviewText => "Get From Preview";

		internal static string CsvConnectionStringEditorForm_buttonOkText => "OK";

		internal static string CsvConnectionStringEditorForm_buttonOpenCsvFileText => "...";

		internal static string CsvConnectionStringEditorForm_checkBoxColumnsHaveHeadersText => "Columns have headers";

		internal static string CsvConnectionStringEditorForm_checkBoxJoinColumnSeparatorsText => "Join column separators";

		internal static string CsvConnectionStringEditorForm_checkBoxJoinRowSeparatorsText => "Join row separators";

		internal static string CsvConnectionStringEditorForm_columnDataTypeHeaderText => "Data Type";

		internal static string CsvConnectionStringEditorForm_columnNameHeaderText => "Name";

		internal static string CsvConnectionStringEditorForm_columnWidthHeaderText => "Width";

		internal static string CsvConnectionStringEditorForm_labelColumnSeparatorText => "Column separator:";

		internal static string CsvConnectionStringEditorForm_labelColumnsText => "Columns:";

		internal static string CsvConnectionStringEditorForm_labelDataTypeText => "Data type:";

		internal static string CsvConnectionStringEditorForm_labelEncodingText => "Encoding:";

		internal static string CsvConnectionStringEditorForm_labelFilePathText => "File path:";

		internal static string CsvConnectionStringEditorForm_labelLocaleText => "Locale:";

		internal static string CsvConnectionStringEditorForm_labelPreviewText => "Preview:";

		internal static string CsvConnectionStringEditorForm_labelRowSeparatorText => "Row separator:";

		internal static string CsvConnectionStringEditorForm_labelSourceText => "Source";

		internal static string CsvConnectionStringEditorForm_labelStartingRowText => "Starting row:";

		internal static string CsvConnectionStringEditorForm_labelTextQualifiersText => "Text qualifier:";

		internal static string CsvDataSourceControl_btnBuildText => "Build...";

		internal static string CsvDataSourceControl_lblConnectionStringText => "Connection String:";

		internal static string FormatBorderDialog_Text => "Format Border";

		internal static string FormatBorderDialog_btnCancelText => "Cancel";

		internal static string FormatBorderDialog_btnOkText => "OK";

		internal static string FormatBorderDialog_chkShadowText => "Shadow";

		internal static string FormatBorderDialog_grpPresetsText => "Presets";

		internal static string FormatBorderDialog_grpPreviewText => "Preview";

		internal static string FormatBorderDialog_label1Text => "Line Style:";

		internal static string FormatBorderDialog_lblPreviewTextText => "Text";

		internal static string GridSettingsSheet_cbDeletePromptText => "Ask before deleting";

		internal static string GridSettingsSheet_cbSnapGridText => "Snap to Grid";

		internal static string GridSettingsSheet_cbSnapLinesText => "Snap Lines";

		internal static string GridSettingsSheet_checkBox2Text => "Show Grid";

		internal static string GridSettingsSheet_checkBoxDimLinesText => "Show Dimension Lines";

		internal static string GridSettingsSheet_chkShowGridText => "Show Grid";

		internal static string GridSettingsSheet_gbxLayoutModeText => "Layout";

		internal static string GridSettingsSheet_gridModeGroupBoxText => "Grid Mode";

		internal static string GridSettingsSheet_label1Text => "Grid Columns:";

		internal static string GridSettingsSheet_label2Text => "Grid Rows:";

		internal static string GridSettingsSheet_label3Text => "Ruler Units:";

		internal static string GridSettingsSheet_label4Text => "Number of Preview Pages:";

		internal static string GridSettingsSheet_radioButton1Text => "Dots";

		internal static string GridSettingsSheet_radioButton2Text => "Lines";

		internal static string GridSettingsSheet_snapLinesLabel1Text => "Snap lines align controls to the edges of other controls.";

		internal static string JsonDataSourceControl_ConnectionStringBuildText => "Build...";

		internal static string JsonDataSourceControl_ConnectionStringLabel => "Connection String:";

		internal static string JsonDataSourceControl_JsonPathBuildText => "Build...";

		internal static string JsonDataSourceControl_JsonPathLabel => "JSON Path:";

		internal static string JsonDataSourceControl_JsonSourceTypeEmbeddedText => "Embedded";

		internal static string JsonDataSourceControl_JsonSourceTypeExternalText => "External file or URL";

		internal static string JsonDataSourceControl_JsonSourceTypeText => "Source Type:";

		internal static string NewStyleDialog_Text => "New Style";

		internal static string NewStyleDialog_btnCancelText => "Cancel";

		internal static string NewStyleDialog_btnOKText => "OK";

		internal static string NewStyleDialog_label1Text => "Name:";

		internal static string NewStyleDialog_label2Text => "Based on:";

		internal static string OutputFormatDialog_Text => "Output Format";

		internal static string OutputFormatDialog_btnApplyText => "Apply";

		internal static string OutputFormatDialog_btnCancelText => "Cancel";

		internal static string OutputFormatDialog_btnOkText => "OK";

		internal static string OutputFormatDialog_chkUseThousandsSepText => "Use 1000 Separator (,)";

		internal static string OutputFormatDialog_grpSampleText => "Sample";

		internal static string OutputFormatDialog_lblCategoryText => "Category:";

		internal static string OutputFormatDialog_lblDecimalPlacesText => "Decimal places:";

		internal static string OutputFormatDialog_lblGeneralText => "General format has no specific number format.";

		internal static string OutputFormatDialog_lblNegativeNumbersText => "Negative numbers:";

		internal static string OutputFormatDialog_lblSymbolText => "Symbol:";

		internal static string PageSettingsSheet_checkMirrorText => "Mirror margins";

		internal static string PageSettingsSheet_lblBottomMarginText => "Bottom:";

		internal static string PageSettingsSheet_lblGutterText => "Gutter:";

		internal static string PageSettingsSheet_lblLeftMarginText => "Left:";

		internal static string PageSettingsSheet_lblRightMarginText => "Right:";

		internal static string PageSettingsSheet_lblTopMarginText => "Top:";

		internal static string PageSettingsSheet_m_gbPreviewText => "Preview";

		internal static string PrinterSettingsSheet_label1Text => "Paper Size:";

		internal static string PrinterSettingsSheet_label2Text => "Width:";

		internal static string PrinterSettingsSheet_label3Text => "Height:";

		internal static string PrinterSettingsSheet_label4Text => "Collate:";

		internal static string PrinterSettingsSheet_label5Text => "Duplex:";

		internal static string PrinterSettingsSheet_label6Text => "Paper Source:";

		internal static string PrinterSettingsSheet_m_gbOrientationText => "Orientation";

		internal static string PrinterSettingsSheet_m_gbPreviewText => "Preview";

		internal static string PrinterSettingsSheet_m_rbnDefaultText => "Default";

		internal static string PrinterSettingsSheet_m_rbnLandscapeText => "Landscape";

		internal static string PrinterSettingsSheet_m_rbnPortraitText => "Portrait";

		internal static string ReOrderDialog_Text => "Group Order";

		internal static string ReOrderDialog_btnCancelText => "Cancel";

		internal static string ReOrderDialog_btnOkText => "OK";

		internal static string ReOrderDialog_lblGroupsText => "Groups:";

		internal static string ReOrderDialog_sbPanelText => "Drag a group to change its order.";

		internal static string StyleSettingsSheet_bExportText => "Export...";

		internal static string StyleSettingsSheet_bImportText => "Import...";

		internal static string StyleSettingsSheet_btnDeleteStyleText => "Delete";

		internal static string StyleSettingsSheet_btnNewStyleText => "New";

		internal static string StyleSettingsSheet_label10Text => "Vertical Alignment:";

		internal static string StyleSettingsSheet_label1Text => "Font Name:";

		internal static string StyleSettingsSheet_label2Text => "Font Size:";

		internal static string StyleSettingsSheet_label3Text => "Bold:";

		internal static string StyleSettingsSheet_label4Text => "Italic:";

		internal static string StyleSettingsSheet_label5Text => "Underline:";

		internal static string StyleSettingsSheet_label6Text => "Strikethrough:";

		internal static string StyleSettingsSheet_label7Text => "Back Color:";

		internal static string StyleSettingsSheet_label8Text => "Fore Color:";

		internal static string StyleSettingsSheet_label9Text => "Horizontal Alignment:";

		internal static string StyleSettingsSheet_labelScriptText => "Script:";

		internal static string cbUnits_Items => "Inches";

		internal static string cbUnits_Items1 => "Centimeters";

		internal static string lblEvent_Text => "Event:";

		internal static string lblObject_Text => "Object:";

		internal static string m_cbCollate_Items => "Default";

		internal static string m_cbCollate_Items1 => "Collate";

		internal static string m_cbCollate_Items2 => "Don't Collate";

		internal static string m_cbDuplex_Items => "Default";

		internal static string m_cbDuplex_Items1 => "Simplex";

		internal static string m_cbDuplex_Items2 => "Horizontal";

		internal static string m_cbDuplex_Items3 => "Vertical";
	}
}
