/*
 * Wraps one CsvConnectionString.Column so it can be bound in the editor's column list. Name, Width
 * and Type read from and write to the wrapped column directly. Each setter raises PropertyChanged
 * only when the value actually differs. As a result, the view model and the connection string work
 * on the same column object.
 */
namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels
{

    internal class CsvColumnViewModel : GrapeCity.ActiveReports.Design.Win.Internal.ViewModelBase
    {

        /// <summary>
        /// Kept out of property browsing, which leaves Name, Width and Type as the editable
        /// surface.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.Column Column {
            get; private set;
        }

        public CsvColumnViewModel()
        {
            // A new column starts as an unnamed string column with width 0; the settings view
            // model sets a width when the list is fixed.
            Column = new GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.Column();
            Column.Type = GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType.String;
            Column.Name = string.Empty;
            Column.Width = 0;
        }

        public CsvColumnViewModel(GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.Column column)
        {
            // The given column is wrapped, not copied, so edits made here change the caller's
            // column object.
            Column = column;
        }

        public string Name {
            get {
                return Column.Name;
            }
            set {
                if (Column.Name != value) {
                    Column.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Nullable for binding; setting null stores 0 in the wrapped column.
        /// </summary>
        public int? Width {
            get {
                return Column.Width;
            }
            set {
                if (Column.Width != value) {
                    Column.Width = value.GetValueOrDefault();
                    OnPropertyChanged("Width");
                }
            }
        }

        public GrapeCity.BI.Data.DataProviders.Csv.CsvConnectionString.ColumnType Type {
            get {
                return Column.Type;
            }
            set {
                if (Column.Type != value) {
                    Column.Type = value;
                    OnPropertyChanged("Type");
                }
            }
        }
    }
}
