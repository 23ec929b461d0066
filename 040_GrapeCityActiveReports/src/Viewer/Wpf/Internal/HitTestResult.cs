namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    using System.Drawing;

    internal struct HitTestResult
    {
        #region Metodos Propiedades

        /// <summary>
        /// Any negative page index counts as empty, not only the -1 used by Empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.PageIndex < 0; }
        }

        #endregion Metodos Propiedades

        #region Constructors

        public HitTestResult(int pageIndex, PointF point) : this()
        {
            this.PageIndex = pageIndex;
            this.Point = point;
        }

        #endregion Constructors

        #region Properties

        public int PageIndex { get; private set; }

        /// <summary>
        /// A page index of -1 marks a miss, and Point is then PointF.Empty.
        /// </summary>
        public static readonly HitTestResult Empty = new HitTestResult(-1, PointF.Empty);

        public PointF Point { get; private set; }

        #endregion Properties
    }
}
