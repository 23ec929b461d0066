using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller (ExcelExport): writes the laid out pages into the Open XML workbook, sheet by sheet as
	/// the .xls path does, and saves it, through the encryption tool when the settings hold a password.
	/// </summary>
	internal static class EncryptedWorkbookExporter
	{
		public static void Export(PageExportContext context, IEnumerable<ILayoutPage> pages, EvaluationSettings evalSettings, Stream stream,
			Action<Stream, Stream, string> encryptionTool)
		{
			foreach (var sheetInfo in SheetBuilder.BuildSheets(evalSettings, pages, context.Settings))
			{
				SheetBuilder.OpenSheet(context, sheetInfo);
				EvaluationMessageWriter.AddEvaluationMessage(context, sheetInfo, evalSettings.EvaluationMessage);
				var state = new TraversalState();
				var traverser = new PageTraverser(new TraversalVisitor(context, state));
				foreach (var pageArea in sheetInfo.PageAreas)
				{
					state.CurrentPageMap = pageArea.Map;
					LayoutTraverser.Traverse(traverser, pageArea.LayoutPage);
				}
			}
			context.FlushDelayed();

			var password = context.Settings.Security.Password;
			if (string.IsNullOrEmpty(password) || encryptionTool == null)
			{
				context.Save(stream);
				return;
			}
			using (var raw = new MemoryStream())
			{
				context.Save(raw);
				raw.Position = 0;
				encryptionTool(raw, stream, password);
			}
		}
	}
}
