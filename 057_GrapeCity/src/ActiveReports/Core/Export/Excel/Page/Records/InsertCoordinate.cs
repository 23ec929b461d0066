namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal struct InsertCoordinate
    {
        public bool IsHorizontal; // False if vertical
        public ushort RowNumber; // RowNumber to insert new Row
        public ushort ColumnNumber; // ColumnNumber to insert new Column

        public InsertCoordinate(bool isHorizontal)
        {
            this.IsHorizontal = isHorizontal;
            this.RowNumber = 0;
            this.ColumnNumber = 0;
        }
    }
}
