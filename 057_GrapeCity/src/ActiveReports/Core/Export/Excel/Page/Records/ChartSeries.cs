/*
 * Holds one chart series read from a template and writes it back as a BIFF Series record, followed
 * by a Begin/End block. That block holds its AI records, its name and any other records kept from
 * the template. Clone copies the name and both record collections, so a copied chart sheet gets
 * series of its own.
 */
using System;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class TemplateChartSeries: ICloneable
	{
		public string Name = string.Empty;

		/// <summary>
		/// Created on first use by the AiRecords getter; Write needs at least four entries here.
		/// </summary>
		private BiffRecordCollection aiRecords;

		public TemplateChartSeries()
		{

		}

		public BiffRecordCollection AiRecords
		{
			get 
			{ 
				if (aiRecords == null)
					aiRecords = new BiffRecordCollection();
				return aiRecords; 
			}
		}

        public void Write(BiffWriteContext context)
		{
			BinaryWriter bw = context.Output;

			// Series header: the record id, a 12-byte length, then six short fields, each written
			// as 1.
			bw.Write((ushort)RecordId.Series);
			bw.Write((short)(12));
			bw.Write((short)1);
			bw.Write((short)1);
			bw.Write((short)1);
			bw.Write((short)1);
			bw.Write((short)1);
			bw.Write((short)1);

			bw.Write((ushort)RecordId.Begin);
			bw.Write((ushort)0);

			// The name string goes between the first and second AI record, so the collection must
			// hold indices 0 to 3 or the indexer throws.
			AiRecords[0].Write(context.Output);
			BiffStringHelper.WriteItem(Name, bw);
			AiRecords[1].Write(context.Output);
			AiRecords[2].Write(context.Output);
			AiRecords[3].Write(context.Output);
			AdditionalRecords.Write(context.Output);

			bw.Write((ushort)RecordId.End);
			bw.Write((ushort)0);
		}

		private BiffRecordCollection additionalRecords;

		public BiffRecordCollection AdditionalRecords
		{
			get
			{
				if (additionalRecords == null)
					additionalRecords = new BiffRecordCollection();
				return additionalRecords;
			}
		}

		#region ICloneable Members

		public object Clone()
		{
			// Reading through the getters creates empty collections on the source if none existed,
			// so Clone never has to copy a null collection.
			TemplateChartSeries result = new TemplateChartSeries();
			result.aiRecords = (BiffRecordCollection)this.AiRecords.Clone();
			result.Name = this.Name;
			result.additionalRecords = (BiffRecordCollection)this.AdditionalRecords.Clone();
			
			return result;
		}

		#endregion
	}
}
