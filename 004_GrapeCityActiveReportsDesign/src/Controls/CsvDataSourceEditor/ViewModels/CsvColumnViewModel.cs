/*
 * Wraps one CSV column definition for editing, exposing its name, width and type as properties
 * that write straight through to the wrapped Column and raise change notifications. A column
 * passed to the constructor is shared rather than copied, so edits here change the caller's
 * object.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders.Csv;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels
{
    internal class CsvColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Hidden so the raw column object is not shown in property grids.
        /// </summary>
        [Browsable(false)]
        public CsvConnectionString.Column Column { get; private set; }

        public CsvColumnViewModel()
        {
            Column = new CsvConnectionString.Column()
            {
                Type = CsvConnectionString.ColumnType.String,
                Name = string.Empty,
                Width = 0
            };
        }

        public CsvColumnViewModel(CsvConnectionString.Column column)
        {
            Column = column;
        }

        public string Name
        {
            get => Column.Name;
            set
            {
                // Equal values return early, so no notification fires for an unchanged value.
                if (Column.Name == value)
                    return;
                Column.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public int? Width
        {
            get => Column.Width;
            set
            {
                if (Column.Width == value)
                    return;
                // A null width is written as 0.
                Column.Width = value.GetValueOrDefault();
                OnPropertyChanged(nameof(Width));
            }
        }

        public CsvConnectionString.ColumnType Type
        {
            get => Column.Type;
            set
            {
                if (Column.Type == value)
                    return;
                Column.Type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }
}
