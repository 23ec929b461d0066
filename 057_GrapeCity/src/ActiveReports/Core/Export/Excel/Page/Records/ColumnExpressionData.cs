/*
 * Supplies one data-source column as a template expression: its value is that column, found by
 * index, in the source's current row, and it carries no parameters.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class ColumnExpressionData : ExpressionData
    {
        private RowBasedSource dataSource;
        private int index;

        public ColumnExpressionData(BiffContext context, RowBasedSource ds, int columnIndex)
            : base(context, (string)ds.ColumnNames[columnIndex])
        {
            this.Parameters = null;

            this.index = columnIndex;
            this.dataSource = ds;
        }

        public override object Value
        {
            get
            {
                return this.dataSource.GetValue(this.dataSource[this.dataSource.CurrentRow], this.index);
            }
        }
    }
}
