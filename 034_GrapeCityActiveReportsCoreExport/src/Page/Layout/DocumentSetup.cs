namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using DocumentFormat.OpenXml.Packaging;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

	internal static class DocumentSetup
	{
		/// <summary>
		/// The parts the content refers to before it is written: the numbering (number 1) that numbered report styles
		/// point at, a decimal list.
		/// </summary>
		public static void Prepare(WordprocessingDocument document, IReport report, PageReportModel.Report definition)
		{
			var numbering = document.MainDocumentPart.AddNewPart<NumberingDefinitionsPart>();
			numbering.Numbering = new Numbering(
				new AbstractNum(
					new Level(
						new StartNumberingValue { Val = 1 },
						new NumberingFormat { Val = NumberFormatValues.Decimal },
						new LevelText { Val = "%1." },
						new LevelJustification { Val = LevelJustificationValues.Left })
					{ LevelIndex = 0 })
				{ AbstractNumberId = 0 },
				new NumberingInstance(new AbstractNumId { Val = 0 }) { NumberID = 1 });
		}
	}
}
