/*
 * Reads a chart Series record and its nested block from a template stream into a new
 * TemplateChartSeries on the current chart sheet. The Series payload itself is skipped. Records up
 * to the matching End become the series name, AI records, or other records copied unchanged,
 * nested Begin/End blocks included. Adjacent Series records are handled by recursion, and a
 * following non-Series id is pushed back so the outer reader sees it.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class SeriesRecordHandler: BiffRecordHandler
	{
		public SeriesRecordHandler(): base(RecordId.Series)
		{
		}
		#region BiffRecordHandler Members

        public override void Process(BiffWriteContext context)
		{
			TemplateChartSheet chartSheet = (TemplateChartSheet)context.CurrentSheet;
			
			// Expects the record id to have been read already; consumes the length, the payload
			// and four further bytes, the size of one record header with an empty body.
			skipSeriesData(context.Input);

			TemplateChartSeries series = chartSheet.SeriesCollection.Add(new TemplateChartSeries());
			// Default name such as "Series3" for the third series; a SeriesText record read below
			// replaces it.
			series.Name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Series{0}", chartSheet.SeriesCollection.Count);

			readSeriesRecords(context.Input, series, context);

			// restore false to preContents flag
			chartSheet.ReadingPreConntents = false;

			// Each adjacent Series record adds one level of recursion.
			if (context.Input.ReadUInt16() == (uint)RecordId.Series)
			{
				Process(context);
			}
			else 
			{
				// a record id is read if control gets here
				context.Input.BaseStream.Position -= 2;
			}
		}
		#endregion

		private void skipSeriesData(BinaryReader reader)
		{
			ushort length = reader.ReadUInt16();
			reader.ReadBytes(length);
			reader.ReadBytes(4);
		}

		private void readSeriesRecords(BinaryReader reader, TemplateChartSeries series, BiffWriteContext context)
		{
			RecordId id = (RecordId)reader.ReadUInt16();
			while (id != RecordId.End)
			{
				if (id == RecordId.SeriesText)
					series.Name = BiffStringHelper.ReadItem(reader);
				else if (id == RecordId.Ai)
					readAiRecord(reader, series, context);
				else
					readAdditionalRecords(id, reader, series.AdditionalRecords);

				id = (RecordId)reader.ReadUInt16();
			}
			// The End id stopped the loop; this consumes its length field.
			reader.ReadUInt16();
		}

		private static void readAiRecord(BinaryReader reader, TemplateChartSeries series, BiffWriteContext context)
		{
			// Reads a 16-bit length and that many bytes, and stores them as a ChartAiRecord with
			// id 0x1051.
			ChartAiRecord record = new ChartAiRecord(0x1051, reader.ReadBytes(reader.ReadInt16()), context.ExternalData);
			series.AiRecords.Add(record);
		}

		private void readAdditionalRecords(RecordId id, BinaryReader reader, BiffRecordCollection records)
		{
			if (id == RecordId.Begin)
			{
				// Each Begin raises depth and each End lowers it, so Begin, Begin, End, End is
				// copied whole. The loop exits after reading the final End id without adding it,
				// and the check below adds it.
				int depth = 1;
				do
				{
					records.Add(new BiffRecord((short)id, reader.ReadBytes(reader.ReadUInt16())));
					id = (RecordId)reader.ReadUInt16();
					if (id == RecordId.Begin)
						depth++;
					else if (id == RecordId.End)
						depth--;
				}
				while (depth > 0);
			}
			else
			{
				records.Add(new BiffRecord((short)id, reader.ReadBytes(reader.ReadUInt16())));
			}

			// True only after a Begin block: in the single-record branch id is unchanged, and the
			// caller never passes End.
			if (id == RecordId.End)
				records.Add(new BiffRecord((short)id, reader.ReadBytes(reader.ReadUInt16())));
		}
	}
}
