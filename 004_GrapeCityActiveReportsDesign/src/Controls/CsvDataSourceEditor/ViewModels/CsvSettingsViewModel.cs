/*
 * Backs a CSV data-source settings editor by wrapping a connection-string object and exposing its
 * settings as change-notifying properties that write straight through to it. Separators and the
 * text qualifier are shown as display names and mapped to literal strings through predefined
 * tables. Once the constructor finishes, every property change except PreviewTable rebuilds the
 * preview, which reads at most 500 columns and 20 rows of the file into a DataTable. OK is enabled
 * only when that table has columns. The Columns binding list mirrors the connection string's
 * column list through a ListChanged handler, and two flags batch several changes so they cause one
 * preview refresh or none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.ViewModels
{
	internal class CsvSettingsViewModel : ObservableViewModelBase
	{
		#region Fields

		public const int MinColumnWidth = 1;
		private ICsvCore _csvCoreImplementation;
		/// <summary>
		/// While true, UpdatePreview returns at once, so the property changes made in
		/// ClearDelimitedValues and SetDefaultsToDelimited do not each reread the file.
		/// </summary>
		private bool _supressPreview;
		private bool _getFromPreviewEnabled;
		private bool _okEnabled;

		private readonly CsvConnectionString _csvConnectionString;
		private const uint _startsRowDefaultValue = 1u;
		private const int MinColumWidth = 1;

		private string _columnSeparator;
		private string _rowSeparator;
		private string _textQualifier;
		private CsvDataType _dataType;
		private DataTable _table;
		private readonly BindingList<CsvColumnViewModel> _columns = new BindingList<CsvColumnViewModel>();
		/// <summary>
		/// While false, the ListChanged handler skips UpdatePreview; GetFromPreview clears it so
		/// rebuilding the list column by column does not reread the file each time.
		/// </summary>
		private bool _updatePreviewNeeded = true;
		#endregion

		/// <summary>
		/// Keys are localized display names and values are the literal strings stored in the
		/// connection string; the Auto row separator maps to null.
		/// </summary>
		public static class PredefinedValues
		{
			public static Dictionary<string, string> ColumnSeparators = new Dictionary<string, string>
				{
					{CommonResources.CsvColumnSeparators_Comma, ","},
					{CommonResources.CsvColumnSeparators_Semicolon, ";"},
					{CommonResources.CsvColumnSeparators_Tab, "\t"},
					{CommonResources.CsvColumnSeparators_Space, " "}
				};

			public static Dictionary<string, string> RowSeparators = new Dictionary<string, string>
				{
					{CommonResources.CsvRowSeparator_Auto, null},
					{CommonResources.CsvRowSeparator_CRLF, "\r\n"},
					{CommonResources.CsvRowSeparator_CR, "\r"},
					{CommonResources.CsvRowSeparator_LF, "\n"}
				};

			public static Dictionary<string, string> TextQualifiers = new Dictionary<string, string>
				{
					{CommonResources.CsvTextQualifiers_Quotes, "\""},
					{CommonResources.CsvTextQualifiers_SingleQuotes, "'"}
				};
		}

		#region Ctor

		/// <summary>
		/// Fields are filled directly, and the PropertyChanged handler is attached only after the
		/// first UpdatePreview, so setup itself never triggers a refresh.
		/// </summary>
		public CsvSettingsViewModel(CsvConnectionString csvConnectionString, ResourceLocator resourceLocator = null)
		{
			if (csvConnectionString == null)
				throw new ArgumentNullException("csvConnectionString");
			_csvCoreImplementation = new CsvCoreImplementation(resourceLocator);
			_csvConnectionString = csvConnectionString;
			_columnSeparator = GetPredefinedKey(csvConnectionString.ColumnsSeparator, PredefinedValues.ColumnSeparators);
			_rowSeparator = GetRowSeparatorName(csvConnectionString.RowsSeparator);
			_textQualifier = GetPredefinedKey(csvConnectionString.TextQualifier, PredefinedValues.TextQualifiers);
			// A non-zero width on any column means fixed-width data; for example widths {0, 5}
			// give Fixed, while {0, 0} or no columns give Delimited. Fixed is written to the field
			// rather than the property so the setter does not reset widths or clear columns.
			if (_csvConnectionString.Columns.Count == 0 || _csvConnectionString.Columns.All(c => c.Width == 0))
			{
				DataType = CsvDataType.Delimited;
			}
			else
				_dataType = CsvDataType.Fixed;
			InitializeCsvColumns();
			UpdatePreview();

			// PreviewTable is excluded because UpdatePreview sets it, which would otherwise call
			// UpdatePreview again without end.
			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName != "PreviewTable")
					UpdatePreview();
			};
			GetFromPreviewEnabled = !string.IsNullOrEmpty(_csvConnectionString.Path) &&
				 ResourceProvider.IsExists(_csvConnectionString.Path);
		}

		/// <summary>
		/// Turns the stored separator into its display name; a null separator becomes the Auto
		/// entry, and a custom string such as "|" is returned unchanged.
		/// </summary>
		private string GetRowSeparatorName(string rowsSeparator)
		{
			if (!PredefinedValues.RowSeparators.ContainsValue(rowsSeparator))
				return rowsSeparator;
			return PredefinedValues.RowSeparators.First(x => x.Value == rowsSeparator).Key;
		}
		#endregion

		#region Properties

		public ICsvResourceProvider ResourceProvider
		{
			get { return _csvCoreImplementation.ResourceProvider; }
			set { _csvCoreImplementation.ResourceProvider = value; }
		}

		public CsvConnectionString CsvConnectionString
		{
			get { return _csvConnectionString; }
		}

		public bool GetFromPreviewEnabled
		{
			get { return _getFromPreviewEnabled; }
			private set
			{
				if (_getFromPreviewEnabled == value)
					return;
				_getFromPreviewEnabled = value;
				OnPropertyChanged("GetFromPreviewEnabled");
			}
		}

		public bool OkEnabled
		{
			get { return _okEnabled; }
			private set
			{
				if(_okEnabled == value)
					return;
				_okEnabled = value;
				OnPropertyChanged("OkEnabled");
			}
		}

		/// <summary>
		/// Clearing Columns raises a Reset, which also empties the connection string's columns and
		/// refreshes the preview through the ListChanged handler.
		/// </summary>
		public string Path
		{
			get { return _csvConnectionString.Path; }
			set
			{
				if (_csvConnectionString.Path == value)
					return;
				_csvConnectionString.Path = value;
				Columns.Clear();
				OnPropertyChanged("Path");
				GetFromPreviewEnabled = !string.IsNullOrEmpty(_csvConnectionString.Path) &&
				 ResourceProvider.IsExists(_csvConnectionString.Path);
			}
		}

		public Encoding Encoding
		{
			get { return _csvConnectionString.Encoding; }
			set
			{
				var currentValue = _csvConnectionString.Encoding;
				if ((currentValue == null && value == null) || (currentValue != null && currentValue.Equals(value)))
					return;
				_csvConnectionString.Encoding = value;
				OnPropertyChanged("Encoding");
			}
		}

		/// <summary>
		/// Shown as 1-based but stored as 0-based: setting 5 stores 4 and reads back as 5, while
		/// setting 0 or 1 both store 0.
		/// </summary>
		public uint DataStartLine
		{
			get { return _csvConnectionString.DataStartLine + 1; }
			set
			{
				//Coerce to minimum value
				if (value < _startsRowDefaultValue)
					value = _startsRowDefaultValue;

				uint newValue = value - 1;
				if(_csvConnectionString.DataStartLine == newValue)
					return;
				_csvConnectionString.DataStartLine = newValue;
				OnPropertyChanged("DataStartLine");
			}
		}

		public BindingList<CsvColumnViewModel> Columns
		{
			get { return _columns; }
		}

		private void InitializeCsvColumns()
		{
			foreach (var column in _csvConnectionString.Columns)
			{
				_columns.Add(new CsvColumnViewModel(column));
			}

			//Track collection changes and syhncronize with underlying connection string
			_columns.ListChanged += (sender, args) =>
			{
				switch (args.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						// Fixed-width parsing needs a width, so each new column starts at width 1
						// before it is appended to the connection string.
						if (DataType == CsvDataType.Fixed)
						{
							//need to set width property
							_columns[args.NewIndex].Column.Width = MinColumWidth;
						}
						_csvConnectionString.Columns.Add(_columns[args.NewIndex].Column);
						break;
					case ListChangedType.ItemDeleted:
						_csvConnectionString.Columns.RemoveAt(args.NewIndex);
						break;
					case ListChangedType.Reset:
						_csvConnectionString.Columns.Clear();
						break;
				}
				if (_updatePreviewNeeded)
					UpdatePreview();
			};
		}

		public string ColumnsSeparator
		{
			get { return _columnSeparator; }
			set
			{
				if(_columnSeparator == value)
					return;
				_columnSeparator = value;
				_csvConnectionString.ColumnsSeparator = GetPredefinedValue(value, PredefinedValues.ColumnSeparators);
				OnPropertyChanged("ColumnsSeparator");
			}
		}

		public string RowSeparator
		{
			get { return _rowSeparator; }
			set
			{
				if(_rowSeparator == value)
					return;
				_rowSeparator = value;
				_csvConnectionString.RowsSeparator = GetPredefinedValue(value, PredefinedValues.RowSeparators);
				OnPropertyChanged("RowSeparator");
			}
		}

		public CultureInfo Locale
		{
			// The first read stores the current culture into the connection string, so later reads
			// and the saved string use it.
			get { return _csvConnectionString.Locale ?? (_csvConnectionString.Locale = CultureInfo.CurrentCulture); }
			set
			{
				CultureInfo currentValue = _csvConnectionString.Locale;
				if ((currentValue == null && value == null) || (currentValue != null && currentValue.Equals(value))) 
					return;
				_csvConnectionString.Locale = value;
				OnPropertyChanged("Locale");
			}
		}

		public bool JoinRowsSeparators
		{
			get { return _csvConnectionString.JoinRowsSeparators; }
			set
			{
				if(_csvConnectionString.JoinRowsSeparators == value)
					return;
				_csvConnectionString.JoinRowsSeparators = value;
				OnPropertyChanged("JoinRowsSeparators");
			}
		}

		public bool JoinColumnsSeparators
		{
			get { return _csvConnectionString.JoinColumnsSeparators; }
			set
			{
				if(_csvConnectionString.JoinColumnsSeparators == value)
					return;
				_csvConnectionString.JoinColumnsSeparators = value;
				OnPropertyChanged("JoinColumnsSeparators");
			}
		}

		public string TextQualifier
		{
			get { return _textQualifier; }
			set
			{
				if(_textQualifier == value)
					return;
				_textQualifier = value;
				_csvConnectionString.TextQualifier = GetPredefinedValue(value, PredefinedValues.TextQualifiers);
				OnPropertyChanged("TextQualifier");
			}
		}

		public bool HasHeaders
		{
			get { return _csvConnectionString.HasHeaders; }
			set
			{
				if(_csvConnectionString.HasHeaders == value)
					return;
				_csvConnectionString.HasHeaders = value;
				OnPropertyChanged("HasHeaders");
			}
		}

		/// <summary>
		/// Switching to Fixed blanks all delimited settings; switching to Delimited fills an empty
		/// column separator and qualifier with the first predefined entries. In both cases the
		/// column list is cleared and the two Allow flags are re-announced.
		/// </summary>
		public CsvDataType DataType
		{
			get { return _dataType; }
			set
			{
				if(_dataType == value)
					return;
				_dataType = value;
				if (value == CsvDataType.Fixed)
				{
					ClearDelimitedValues();
					CollectionExtensions2.ForEach(Columns, c => c.Width = MinColumWidth);
				}
				else
				{
					SetDefaultsToDelimited();
				}
				Columns.Clear();
				OnPropertyChanged("DataType");
				OnPropertyChanged(() => AllowAddRemoveColumns);
				OnPropertyChanged(() => AllowGetFromPreview);
			}
		}

		public bool AllowAddRemoveColumns
		{
			get { return _dataType == CsvDataType.Fixed; }
		}

		public bool AllowGetFromPreview
		{
			get { return _dataType == CsvDataType.Delimited; }
		}

		public DataTable PreviewTable
		{
			get { return _table; }
			set
			{
				_table = value;
				// OK depends only on the preview: a null table or one without columns disables it.
				OkEnabled = value != null && value.Columns.Count > 0;
				OnPropertyChanged("PreviewTable");
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Works on a copy parsed from the connection string's text, so the renaming below never
		/// touches the columns the user edits.
		/// </summary>
		internal void UpdatePreview()
		{
			// Returns without reading when previews are suppressed or the file does not exist;
			// PreviewTable keeps its old value.
			if (_supressPreview)
				return;
			if(!ResourceProvider.IsExists(Path))
				return;
			DataTable table;
			var conString = new CsvConnectionString(_csvConnectionString.ToString());
			//rename columns to names differs from CsvColumnDefaultName
			var usedNames = conString.Columns.Select(x => x.Name).ToArray();
			var names = _csvCoreImplementation.GenerateColumnNames(
				CommonResources.CsvColumnDefaultName, usedNames).ToArray();
			for (int i = 0; i < conString.Columns.Count; i++)
			{
				conString.Columns[i].Name = names[i];
			}

			try
			{
				table = GetPreviewData(conString.ToString(), 500, 20);
			}
			catch
			{
				table = null;
			}
			// If the configured read throws or yields no rows, the file is read again without
			// headers and with newline as both separators, so the raw text can still be shown. If
			// that also throws, an empty table is used, which disables OK.
			if (table == null || table.Rows.Count == 0)
			{
				try
				{
					var preConnectionString = new CsvConnectionString(conString.ToString())
					{
						HasHeaders = false,
						ColumnsSeparator = "\n",
						RowsSeparator = "\n"
					};
					table = GetPreviewData(preConnectionString.ToString(), 500, 20);
				}
				catch
				{
					table = new DataTable();
				}
			}
			PreviewTable = table;
		}

		/// <summary>
		/// Exceptions from the reader propagate to UpdatePreview's catch blocks, while the finally
		/// block still disposes the reader.
		/// </summary>
		private DataTable GetPreviewData(string connectionString, int maxColCount = int.MaxValue, int maxRowCount = int.MaxValue)
		{
			var dataTable = new DataTable();
			var csvDataSource = new CsvDataReader(connectionString, ResourceProvider.OpenRead);
			try
			{
				// Commas are stripped from the DataColumn name but kept in Caption, which
				// GetFromPreview later reads as the column name.
				var columns = Enumerable.Range(0, Math.Min(maxColCount, csvDataSource.FieldCount))
					.Select(i => _csvCoreImplementation.LocalizeDefaultColumnName(
						csvDataSource.GetName(i), _csvConnectionString, PreviewTable == null ? 0 : PreviewTable.Columns.Count, _columns.Count))
					.Select(x => new DataColumn(x.Replace(",", "")) { Caption = x })
					.ToArray();
				dataTable.Columns.AddRange(columns);
				// Stops at maxRowCount rows or at the end of the data, whichever comes first;
				// UpdatePreview passes 20.
				while (dataTable.Rows.Count < maxRowCount && csvDataSource.Read())
				{
					DataRow drow = dataTable.NewRow();
					for (int i = 0; i < dataTable.Columns.Count; i++)
					{
						drow[i] = csvDataSource.GetValue(i);
					}
					dataTable.Rows.Add(drow);
				}
			}
			finally
			{
				if(csvDataSource != null)
					csvDataSource.Dispose();
			}
			return dataTable;
		}

		private void ClearDelimitedValues()
		{
			_supressPreview = true;
			ColumnsSeparator = String.Empty;
			RowSeparator = String.Empty;
			TextQualifier = String.Empty;
			JoinColumnsSeparators = false;
			JoinRowsSeparators = false;
			_supressPreview = false;
		}

		private void SetDefaultsToDelimited()
		{
			_supressPreview = true;
			// Headers are switched on only when no column separator is set and the row separator
			// is still Auto.
			if(String.IsNullOrEmpty(ColumnsSeparator)
				&& RowSeparator == CommonResources.CsvRowSeparator_Auto)
				HasHeaders = true;
			if (String.IsNullOrEmpty(ColumnsSeparator))
				ColumnsSeparator = PredefinedValues.ColumnSeparators.Keys.First();
			if(String.IsNullOrEmpty(TextQualifier))
				TextQualifier = PredefinedValues.TextQualifiers.Keys.First();
			_supressPreview = false;
		}

		/// <summary>
		/// Maps a stored value to its display name: null becomes an empty string, a known value
		/// becomes its key, and anything else is returned as is.
		/// </summary>
		private string GetPredefinedKey(string value, Dictionary<string, string> predefinedValues)
		{
			if (value == null)
				return string.Empty;
			if(predefinedValues.ContainsValue(value))
				return predefinedValues.First(x => x.Value == value).Key;
			return value;
		}

		/// <summary>
		/// Reverses GetPredefinedKey: an empty name becomes null, the Tab display name becomes
		/// "\t", and a custom string such as "|" passes through unchanged.
		/// </summary>
		private string GetPredefinedValue(string key, Dictionary<string, string> predefinedValues)
		{
			if (key == string.Empty)
				return null;
			if (predefinedValues.ContainsKey(key))
				return predefinedValues[key];
			return key;
		}

		/// <summary>
		/// Has three outcomes. When headers are on and the column counts match, only the names are
		/// copied from the captions. When the data is Delimited or the preview has one column, the
		/// list is rebuilt from the preview with converted types. Otherwise nothing changes.
		/// </summary>
		public void GetFromPreview()
		{
			_updatePreviewNeeded = false;
			if(PreviewTable == null)
				return;
			if (HasHeaders && Columns.Count == PreviewTable.Columns.Count)
			{
				for (int i = 0; i < Columns.Count; i++)
					Columns[i].Name = PreviewTable.Columns[i].Caption;
			}
			else if (DataType == CsvDataType.Delimited || PreviewTable.Columns.Count == 1)
			{
				var columns = PreviewTable.Columns.OfType<DataColumn>().ToArray();
				Columns.Clear();
				foreach (var column in columns)
				{
					var newColumn = new CsvColumnViewModel(
						new CsvConnectionString.Column()
						{
							Name = column.Caption,
							Type = _csvCoreImplementation.ConvertType(column.DataType)
						})
					{
						// Rebuilt columns get width 1 in Fixed mode and no width in Delimited
						// mode.
						Width = DataType == CsvDataType.Fixed ? MinColumWidth : (int?)null
					};
					Columns.Add(newColumn);
				}
			}
			_updatePreviewNeeded = true;
		}
		#endregion
	}
}
