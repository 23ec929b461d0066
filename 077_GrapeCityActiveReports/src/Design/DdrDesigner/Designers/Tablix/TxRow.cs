using GrapeCity.Enterprise.Data.Expressions;
using DSRDL = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Строка таблицы: позиция, высота и выражение видимости.
    /// </summary>
    internal class TxRow
    {
        public int Index { get; set; }

        public DSRDL.Length Height { get; set; }

        /// <summary>
        /// Expression that controls whether the row is hidden.
        /// </summary>
        public ExpressionInfo Hidden { get; set; }
    }
}
