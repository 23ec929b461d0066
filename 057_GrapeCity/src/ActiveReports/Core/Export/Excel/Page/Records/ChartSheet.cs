/*
 * Holds a chart sheet as pre-content records, a series collection and post-content records, and
 * writes them between BOF and EOF. The copy constructor backs Clone: it copies both record lists,
 * collects the copied ExtendedFormulaRecord entries into AiRecords, and copies the series
 * collection, pointing it at the new chart. A chart with a Parent skips the bound-sheet position
 * update on write.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.Collections;
    using GrapeCity.SharpCells.Implementation.Biff;

    /// <summary>
    /// Represents a chart sheet in BIFF format.
    /// </summary>
    internal class TemplateChartSheet : WorksheetBase
    {
        private WorksheetBase parent; // Chart Parent
        private ArrayList records;
        private TemplateChartSeriesCollection seriesCollection;

        public TemplateChartSheet(BiffContext context)
            : base(context)
        {
        }

        public TemplateChartSheet(TemplateChartSheet anotherChart)
            : base(anotherChart.egj)
        {
            this.Name = anotherChart.Name;
            this.parent = anotherChart.Parent;

            this.PreContentsRecords = (BiffRecordCollection) anotherChart.PreContentsRecords.Clone();
            this.PostContentsRecords = (BiffRecordCollection) anotherChart.PostContentsRecords.Clone();

            // AiRecords is rebuilt from the copied list rather than copied, so it holds the
            // entries found in this sheet's own PreContentsRecords.
            for (int i = 0; i < this.PreContentsRecords.Count; i++)
            {
                if (this.PreContentsRecords[i] is ExtendedFormulaRecord)
                {
                    this.AiRecords.Add(this.PreContentsRecords[i]);
                }
            }

            this.seriesCollection = (TemplateChartSeriesCollection) anotherChart.seriesCollection.Clone();
            this.seriesCollection.Chart = this;
        }

        public override object Clone()
        {
            return new TemplateChartSheet(this);
        }

        public override void WriteContents(BiffContext context)
        {
            this.seriesCollection.Write(context);
        }

        /// <summary>
        /// Chart contents need no building; WriteContents writes the series directly.
        /// </summary>
        public override void BuildContents(BiffContext context)
        {
        }

        public WorksheetBase Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Only a chart without a Parent has its bound-sheet offset updated. The order BOF,
        /// pre-content records, series, post-content records, EOF makes up the sheet's substream.
        /// </summary>
        public override void Write(BiffContext context)
        {
            if (this.Parent == null)
            {
                this.UpdateBoundSheetPosition(context);
            }

            this.WriteBof(context);
            this.PreContentsRecords.Write(context.Output);
            this.WriteContents(context);
            this.PostContentsRecords.Write(context.Output);
            this.WriteEof(context);
        }

        /// <summary>
        /// Created on first access, so callers never receive null.
        /// </summary>
        public ArrayList AiRecords
        {
            get
            {
                if (this.records == null)
                {
                    this.records = new ArrayList();
                }

                return this.records;
            }
        }

        /// <summary>
        /// Created on first access with this chart as its owner.
        /// </summary>
        public TemplateChartSeriesCollection SeriesCollection
        {
            get
            {
                if (this.seriesCollection == null)
                {
                    this.seriesCollection = new TemplateChartSeriesCollection(this);
                }

                return this.seriesCollection;
            }
        }
    }
}
