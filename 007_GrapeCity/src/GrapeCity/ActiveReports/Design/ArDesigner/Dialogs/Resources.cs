namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	// Written for the build: the dialogs' string resource class is in no file of the tree; the strings its callers read
	// (the section designer's report settings and data source dialogs, the JSON connection string editor), in English.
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
	}
}
