using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// A worksheet in a workbook
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class Sheet
    {
        /// <summary>
        /// Other wrappers read this field directly; the book window uses its sheet index to select
        /// a sheet.
        /// </summary>
        internal Worksheet3 innerSheet;

        internal Sheet(Worksheet3 sheet)
        {
            this.innerSheet = sheet;
        }

        /// <summary>
        /// Gets or sets the name of the sheet
        /// </summary>
        public string Name
        {
            get
            {
                return this.innerSheet.Name;
            }
            set
            {
                this.innerSheet.Name = value;
            }
        }

        /// <summary>
        /// Gets the code name of the sheet
        /// </summary>
        public string CodeName
        {
            get
            {
                return this.innerSheet.CodeName;
            }
        }

        /// <summary>
        /// This exposes the kind of the underlying sheet without conversion.
        /// </summary>
        internal GrapeCity.SharpCells.SheetType SheetKind
        {
            get
            {
                return this.innerSheet.Kind;
            }
        }

        internal WindowCollection Windows
        {
            get
            {
                // Each read builds a new collection over the sheet's windows, so nothing is cached
                // between calls.
                return new WindowCollection(new WindowCollection2(this.innerSheet));
            }
        }
    }
}
