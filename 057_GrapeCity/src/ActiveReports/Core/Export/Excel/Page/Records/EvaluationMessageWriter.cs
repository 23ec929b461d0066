namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, EncryptedWorkbookExporter): puts the evaluation message of an
	/// unlicensed run in the first cell below the sheet's content.
	/// </summary>
	internal static class EvaluationMessageWriter
	{
		public static void AddEvaluationMessageWorksheet(PageSection sheetInfo, string evaluationMessage)
		{
			if (!string.IsNullOrEmpty(evaluationMessage))
				sheetInfo.Worksheet.AddRange(sheetInfo.BoundaryInfo.RowCount + 1, 1, 1, 1).SetValue(evaluationMessage);
		}

		public static void AddEvaluationMessage(ExportContext context, PageSection sheetInfo, string evaluationMessage)
		{
			if (!string.IsNullOrEmpty(evaluationMessage))
				context.SetCell(new AreaRenderInfo(sheetInfo.BoundaryInfo.RowCount + 1, 1, 1, 1), evaluationMessage);
		}
	}
}
