/*
 * Pairs a mutable style name with the cell format passed to the StyleBase constructor, and
 * overrides Name to read and write the stored string.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal sealed class NamedStyle : StyleBase
    {
        #region Constructors

        /// <summary>
        /// The format object goes to the base class, and only the name is kept here.
        /// </summary>
        public NamedStyle(string name, CellFormat2 styleXf):base(styleXf)
        {
            this.m_name = name;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the name of the style.
        /// </summary>
        public override string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }
        #endregion Properties

        #region Fields

        private string m_name;

        #endregion Fields

    }
}
