/*
 * View models for a data-source wizard. A row of provider buttons lets the user pick one provider,
 * with at most one button selected through the Select command. Connection view models turn a
 * user-entered path into a connection string. Dataset lists create and auto-name dataset entries.
 * The Excel dataset model converts both ways between its option flags and a query text of the form
 * From <type> "<source>" <flags>. The query data source keeps the tree editor's selected path and
 * the selected dataset's Query in step, using a guard flag so the two updates do not feed back
 * into each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	/// <summary>
	/// Holds datasets made by the supplied factory and names each new one DataSet1, DataSet2 and so
	/// on. The counter only grows: names are never reused after a delete, and renames are not taken
	/// into account. For example, add three, delete DataSet2, then add again and the new one is
	/// DataSet4.
	/// </summary>
	internal class DataSetListViewModel<T> : CollectionEditorBase<T> where T : DataSetViewModel
	{
		private readonly Func<T> _createDataSetFn;

		private int _lastNameIndex = 1;

		public DataSetListViewModel(Func<T> createDataSetFn)
		{
			_createDataSetFn = createDataSetFn;
			AddCommand = new DelegateCommand(AddDataSet);
		}

		public void AddDataSet()
		{
			// The new item gets its generated name before it is added and selected, so anything
			// reacting to the add or the selection already sees the name.
			T dataSet = _createDataSetFn();
			dataSet.DataSetName = GetNextName();
			base.Items.Add(dataSet);
			base.SelectedItem = dataSet;
			// The list has just changed, so the delete command must recheck whether it can run.
			DeleteCommand.RaiseCanExecuteChanged();
		}

		private string GetNextName()
		{
			// The post-increment returns the current index and then advances it, so the first call
			// yields DataSet1 and leaves the counter at 2.
			return string.Format("{0}{1}",
			                     "DataSet", _lastNameIndex++);
		}
	}

	/// <summary>
	/// Base for a dataset entry: a name plus a flag saying whether the last validation by the
	/// shared ParentViewModel passed.
	/// </summary>
	internal class DataSetViewModel : ActiveModel, IDataSetItem
	{
		private string _dataSetName;

		private bool _isDataSetNameValid = true;

		public string DataSetName
		{
			get
			{
				return _dataSetName;
			}
			set
			{
				SetProperty(ref _dataSetName, value, null, "DataSetName");
				// This runs on every assignment, even when the name is unchanged, so any edit
				// clears a shown name error until Validate runs again.
				IsDataSetNameValid = true;
			}
		}

		protected ParentViewModel Validator { get; }

		public bool IsValidated { get; protected set; }

		public bool IsDataSetNameValid
		{
			get
			{
				return _isDataSetNameValid;
			}
			private set
			{
				SetProperty(ref _isDataSetNameValid, value, null, "IsDataSetNameValid");
			}
		}

		public DataSetViewModel(ParentViewModel validator)
		{
			Validator = validator;
		}

		/// <summary>
		/// ValidateDataSet must run before ValidationState is read, because the state reflects only
		/// the last validation call. Any validation failure is shown as an invalid name.
		/// </summary>
		protected void Validate()
		{
			Validator.ValidateDataSet(this);
			IsValidated = Validator.ValidationState == ValidationState.Validated;
			IsDataSetNameValid = IsValidated;
		}
	}

	/// <summary>
	/// One provider tile. Its Select command asks the owner to clear the other tiles, marks this
	/// one, then makes Next recheck whether it can run.
	/// </summary>
	internal class DataSourceButtonViewModel : ActiveModel
	{
		private bool _selected;

		private readonly Action<DataSourceButtonViewModel> _resetSelection;

		public GrapeCity.Viewer.Common.IDelegateCommand Select { get; private set; }

		public GrapeCity.Viewer.Common.IDelegateCommand Next { get; private set; }

		public System.Drawing.Image Image { get; }

		public GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType DataSourceType { get; }

		public DataSourceProvider DataSource { get; }

		public bool Selected
		{
			get
			{
				return _selected;
			}
			set
			{
				SetProperty((System.Linq.Expressions.Expression<System.Func<bool>>)(() => Selected), ref _selected, value);
			}
		}

		public DataSourceButtonViewModel(IDelegateCommand next, System.Drawing.Image image, GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType dataSourceType, DataSourceProvider dataSource, Action<DataSourceButtonViewModel> resetSelection)
		{
			_resetSelection = resetSelection;
			Next = next;
			DataSource = dataSource;
			DataSourceType = dataSourceType;
			Image = image;
			InitCommand();
		}

		private void InitCommand()
		{
			Select = new DelegateCommand((System.Action)delegate
			{
				// Other tiles are cleared before this one is set. Their deselect notifications
				// therefore fire first, and this tile's notification is the last one the owner
				// sees.
				_resetSelection(this);
				Selected = true;
				Next.RaiseCanExecuteChanged();
			});
		}
	}

	/// <summary>
	/// Builds one button per provider, tracks which provider is selected, and lists only the
	/// categories that have at least one provider.
	/// </summary>
	internal class DataSourceSelectionViewModel : ActiveModel
	{
		private readonly IDelegateCommand _next;

		private List<GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType> _dataSourceTypes;

		private DataSourceProvider[] _dataProviders;
		private readonly List<DataSourceButtonViewModel> _buttonsVM;

		private DataSourceProvider _selectedDataSource;

		public DataSourceProvider SelectedDataSource
		{
			get
			{
				return _selectedDataSource;
			}
			set
			{
				SetProperty((System.Linq.Expressions.Expression<System.Func<DataSourceProvider>>)(() => SelectedDataSource), ref _selectedDataSource, value);
			}
		}

		internal List<DataSourceButtonViewModel> ButtonsVM
		{
			get
			{
				return _buttonsVM;
			}
		}

		internal IList<GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType> AvailableDataSourceTypes
		{
			get
			{
				return _dataSourceTypes;
			}
		}

		/// <summary>
		/// Icons are looked up by provider. If a provider is missing from this table, GetIcon
		/// throws InvalidOperationException, and so does the constructor that builds the buttons.
		/// </summary>
		private static readonly Dictionary<DataSourceProvider, System.Drawing.Bitmap> Icons = new Dictionary<DataSourceProvider, System.Drawing.Bitmap>
		{
			{
				DataSourceProvider.Json,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.JSON_small)
			},
			{
				DataSourceProvider.XLS,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.XLS_small)
			},
			{
				DataSourceProvider.CSV,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.CSV_small)
			},
			{
				DataSourceProvider.JsonAPI,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.json_api_small)
			},
			{
				DataSourceProvider.XML,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.XML_small)
			},
			{
				DataSourceProvider.MSSQLServer,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.MSSQLSERVER_small)
			},
			{
				DataSourceProvider.MySQL,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.MySQL_small)
			},
			{
				DataSourceProvider.SQLite,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.sqlite_small)
			},
			{
				DataSourceProvider.PostgreSQL,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.PostgreSQL_small)
			},
			{
				DataSourceProvider.Object,
				ImageHelper2.MakeTransparentCopy(DataBindingWizardResources.object_small)
			}
		};

		public DataSourceSelectionViewModel(DataSourceProvider[] dataProviders, IDelegateCommand next)
		{
			_next = next;
			_dataProviders = dataProviders;
			// The fixed category order is kept and filtered to the categories used by some
			// provider. For example, providers only in File and WebAPI give [File, WebAPI].
			_dataSourceTypes = new GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType[5]
			{
				GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType.DataBase,
				GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType.File,
				GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType.WebAPI,
				GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType.Programmatic,
				GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceType.Custom
			}.Where(type => _dataProviders.Any(provider => type == provider.Category)).ToList();
			// Buttons follow the order of the providers array passed in.
			_buttonsVM = _dataProviders.Select(CreateDataSourceButton).ToList();
			foreach (DataSourceButtonViewModel item in _buttonsVM)
			{
				// This fires on any change of Selected, deselection included. Select clears the
				// other tiles first, so the last write here comes from the newly chosen button.
				item.Listen(m => m.Selected, () =>
				{
					SelectedDataSource = item.DataSource;
				});
				// Preselection sets Selected directly rather than through Select, so
				// ResetSelection is not called here. The listener was attached just above, so this
				// still updates SelectedDataSource.
				if (item.DataSource.Type == default)
				{
					item.Selected = true;
				}
			}
		}

		private DataSourceButtonViewModel CreateDataSourceButton(DataSourceProvider provider)
		{
			return new DataSourceButtonViewModel(_next, GetIcon(provider), provider.Category, provider, ResetSelection);
		}

		/// <summary>
		/// Deselects every selected button except the one passed in. That button's own state is
		/// left as it is.
		/// </summary>
		private void ResetSelection(DataSourceButtonViewModel selectedButton)
		{
			foreach (DataSourceButtonViewModel item in _buttonsVM)
			{
				if (item != selectedButton && item.Selected)
				{
					item.Selected = false;
				}
			}
		}

		private System.Drawing.Bitmap GetIcon(DataSourceProvider provider)
		{
			if (Icons.TryGetValue(provider, out var value))
			{
				return value;
			}
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Disposes each registered item in list order, then empties the list, so a second Dispose call
	/// disposes nothing again.
	/// </summary>
	internal class DisposableViewModel : ActiveModel, IDisposable
	{
		protected List<IDisposable> Disposables = new List<IDisposable>();

		public void Dispose()
		{
			foreach (IDisposable disposable in Disposables)
			{
				disposable.Dispose();
			}
			Disposables.Clear();
		}
	}

	/// <summary>
	/// ConnectionString is rebuilt from the current Path on every read, so it never goes stale
	/// after Path changes.
	/// </summary>
	internal class DbConnectionViewModel : ActiveModel
	{
		private string _path;

		private readonly Action<Action<ParameterInfo2>, string> _selectParameterFn;

		private readonly System.Data.Common.DbProviderFactory _dbFactory;

		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				SetProperty(ref _path, value, null, "Path");
			}
		}

		public string ConnectionString
		{
			get
			{
				return BuildConnectionString();
			}
		}

		public DbConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameterFn, System.Data.Common.DbProviderFactory dbFactory)
		{
			_selectParameterFn = selectParameterFn;
			_dbFactory = dbFactory;
		}

		private string BuildConnectionString()
		{
			// Without a provider factory there is no builder to ask, so the connection string is
			// empty.
			if (_dbFactory == null)
			{
				return string.Empty;
			}
			System.Data.Common.DbConnectionStringBuilder dbConnectionStringBuilder =
				_dbFactory.CreateConnectionStringBuilder();
			// The path is stored under the key "DataSource". The builder's ConnectionString then
			// gives the formatted text, including any quoting the builder applies.
			dbConnectionStringBuilder["DataSource"] = Path;
			return dbConnectionStringBuilder.ConnectionString;
		}

		public void SelectPathParameter()
		{
			// Passes a callback and the parameter name "Path" to the supplied picker. When a
			// parameter is chosen, its DisplayValue becomes the new Path.
			_selectParameterFn(delegate(ParameterInfo2 parameter)
			{
				Path = parameter.DisplayValue;
			}, "Path");
		}
	}

	/// <summary>
	/// Exposes its dataset list through the wizard interface. Every new Excel dataset gets the same
	/// schema and validator.
	/// </summary>
	internal class SchemaDataSourceViewModel : ActiveModel, DataSourceWizard.IDataSetsProvider
	{
		IEnumerable<IDataSetItem> DataSourceWizard.IDataSetsProvider.DataSets
		{
			get
			{
				return DataSets?.Items;
			}
		}

		public DataSetListViewModel<ExcelDataSetViewModel> DataSets { get; }

		public SchemaDataSourceViewModel(DataSchema schema, ParentViewModel validator)
		{
			DataSets = new DataSetListViewModel<ExcelDataSetViewModel>(() => new ExcelDataSetViewModel(schema, validator));
		}
	}

	/// <summary>
	/// Excel dataset options. The three source-type flags act like a radio group: turning one on
	/// reloads Sources from the schema, and Query renders the current choices as text.
	/// </summary>
	internal class ExcelDataSetViewModel : DataSetViewModel
	{
		public BindingList<string> Sources { get; set; } = new BindingList<string>();

		private string _source;

		private ExcelSourceType _sourceType;

		private readonly DataSchema _schema;

		private bool _tableType;

		private bool _namedRangeType;

		private bool _skipHiddenColumns = true;

		private bool _skipHiddenRows = true;

		private bool _skipEmptyRows = true;

		private bool _firstRowIsHeader = true;

		private bool _sheetType = true;

		public bool SkipHiddenColumns
		{
			get
			{
				return _skipHiddenColumns;
			}
			set
			{
				if (value != _skipHiddenColumns)
				{
					_skipHiddenColumns = value;
					RaisePropertyChanged("SkipHiddenColumns");
				}
			}
		}

		public bool SkipHiddenRows
		{
			get
			{
				return _skipHiddenRows;
			}
			set
			{
				if (value != _skipHiddenRows)
				{
					_skipHiddenRows = value;
					RaisePropertyChanged("SkipHiddenRows");
				}
			}
		}

		public bool SkipEmptyRows
		{
			get
			{
				return _skipEmptyRows;
			}
			set
			{
				if (value != _skipEmptyRows)
				{
					_skipEmptyRows = value;
					RaisePropertyChanged("SkipEmptyRows");
				}
			}
		}

		public bool FirstRowIsHeader
		{
			get
			{
				return _firstRowIsHeader;
			}
			set
			{
				if (value != _firstRowIsHeader)
				{
					_firstRowIsHeader = value;
					RaisePropertyChanged("FirstRowIsHeader");
				}
			}
		}

		/// <summary>
		/// Keeps exactly one of the three type flags set. It writes the backing fields rather than
		/// the public flag properties, so the flag listeners, which call UpdateSources and set
		/// SourceType again, are not triggered.
		/// </summary>
		private ExcelSourceType SourceType
		{
			get
			{
				return _sourceType;
			}
			set
			{
				if (value != _sourceType)
				{
					_sourceType = value;
					_namedRangeType = false;
					_tableType = false;
					_sheetType = false;
					switch (value)
					{
						case ExcelSourceType.NamedRange:
							_namedRangeType = true;
							break;
						case ExcelSourceType.Table:
							_tableType = true;
							break;
						default:
							_sheetType = true;
							break;
					}
					RaisePropertyChanged("SourceType");
				}
			}
		}

		/// <summary>
		/// Setting this to true triggers the listener from SubscribeToModelChanges, which reloads
		/// Sources and clears the other two flags through SourceType. Setting it to false on its
		/// own changes nothing else.
		/// </summary>
		public bool SheetType
		{
			get
			{
				return _sheetType;
			}
			set
			{
				if (value != _sheetType)
				{
					_sheetType = value;
					RaisePropertyChanged("SheetType");
				}
			}
		}

		public bool TableType
		{
			get
			{
				return _tableType;
			}
			set
			{
				if (value != _tableType)
				{
					_tableType = value;
					RaisePropertyChanged("TableType");
				}
			}
		}

		public bool NamedRangeType
		{
			get
			{
				return _namedRangeType;
			}
			set
			{
				if (value != _namedRangeType)
				{
					_namedRangeType = value;
					RaisePropertyChanged("NamedRangeType");
				}
			}
		}

		public string Source
		{
			get
			{
				return _source;
			}
			set
			{
				if (value != _source)
				{
					_source = value;
					RaisePropertyChanged("Source");
				}
			}
		}

		/// <summary>
		/// Listeners are attached first and Sheet sources are loaded as the default. A given query
		/// is parsed last, so it overrides both the source type and the source.
		/// </summary>
		public ExcelDataSetViewModel(DataSchema schema, ParentViewModel validator, string query = null) : base(validator)
		{
			_schema = schema;
			SubscribeToModelChanges();
			UpdateSources(ExcelSourceType.Sheet);
			ParseInitialQuery(query);
		}

		private void SubscribeToModelChanges()
		{
			this.Listen(m => m.NamedRangeType, () =>
			{
				if (NamedRangeType)
				{
					UpdateSources(ExcelSourceType.NamedRange);
				}
			});
			this.Listen(m => m.TableType, () =>
			{
				if (TableType)
				{
					UpdateSources(ExcelSourceType.Table);
				}
			});
			this.Listen(m => m.SheetType, () =>
			{
				if (SheetType)
				{
					UpdateSources(ExcelSourceType.Sheet);
				}
			});
		}

		/// <summary>
		/// Uses the schema table whose name equals the enum name, such as "Sheet" or "Table". That
		/// table's column names become the choices.
		/// </summary>
		private void UpdateSources(ExcelSourceType sourceType)
		{
			Sources.Clear();
			SourceType = sourceType;
			var table = _schema.Tables.FirstOrDefault(t => t.Name.Name == sourceType.ToString());
			IEnumerable<string> columnNames = table?.Columns.Select(column => column.Name);
			Sources.AddRange(columnNames);
			// Source moves to the first choice only when there is at least one. Otherwise it keeps
			// its previous value.
			if (Sources.Any())
			{
				Source = Sources.FirstOrDefault();
			}
		}

		public string Query
		{
			get
			{
				// Without a source there is no query at all, not even a From clause.
				if (string.IsNullOrEmpty(Source))
				{
					return string.Empty;
				}
				// Unset flags produce null and are dropped before joining. For example, Sheet,
				// source Sales, FirstRowIsHeader true, SkipHiddenColumns false and the rest true
				// gives From Sheet "Sales" FirstRowIsHeader SkipHiddenRows SkipEmptyRows.
				return string.Join(" ", (new[]
				{
					"From",
					SourceType.ToString(),
					"\"" + Source + "\"",
					FirstRowIsHeader
						? "FirstRowIsHeader"
						: null,
					SkipHiddenColumns
						? "SkipHiddenColumns"
						: null,
					SkipHiddenRows
						? "SkipHiddenRows"
						: null,
					SkipEmptyRows
						? "SkipEmptyRows"
						: null
				}).Where(part => part != null));
			}
		}

		public void ValidateViewModel()
		{
			Validate();
		}

		private void ParseInitialQuery(string query)
		{
			// An empty query, or one equal to ExpressionInfo.EmptyString after conversion, means
			// no saved options, so all four flags default to on.
			if (string.IsNullOrEmpty(query) || (ExpressionInfo)query == ExpressionInfo.EmptyString)
			{
				_firstRowIsHeader = true;
				_skipHiddenColumns = true;
				_skipHiddenRows = true;
				_skipEmptyRows = true;
				return;
			}
			bool sourceParsed = false;
			// With a real query, every flag starts off and only the flags named in the query are
			// turned on.
			_firstRowIsHeader = false;
			_skipHiddenColumns = false;
			_skipHiddenRows = false;
			_skipEmptyRows = false;
			// A quoted run counts as one token, quotes included, and anything else splits on
			// whitespace. From Table "My Table" SkipEmptyRows gives four tokens.
			string[] tokens = System.Text.RegularExpressions.Regex.Matches(query, "\"[^\"]*\"|\\S+").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
			for (int i = 0; i < tokens.Length; i++)
			{
				string token = tokens[i];
				// Only the first From followed by a valid type name counts, compared ignoring
				// case. Enum.TryParse also accepts numeric text, so From 1 reads as NamedRange.
				if (!sourceParsed && token.Equals("From", StringComparison.InvariantCultureIgnoreCase) &&
				    Enum.TryParse(tokens.ElementAtOrDefault(i + 1), true, out ExcelSourceType sourceType))
				{
					SourceType = sourceType;
					UpdateSources(SourceType);
					// The source is set after UpdateSources, so it replaces the default first
					// choice even when the name is not among Sources.
					Source = tokens.ElementAtOrDefault(i + 2)?.Trim('"');
					sourceParsed = true;
					// Skips the type and source tokens so they are not tested as flags. Unknown
					// tokens are simply ignored.
					i += 2;
				}
				else if (token.Equals("FirstRowIsHeader", StringComparison.InvariantCultureIgnoreCase))
				{
					FirstRowIsHeader = true;
				}
				else if (token.Equals("SkipHiddenColumns", StringComparison.InvariantCultureIgnoreCase))
				{
					SkipHiddenColumns = true;
				}
				else if (token.Equals("SkipHiddenRows", StringComparison.InvariantCultureIgnoreCase))
				{
					SkipHiddenRows = true;
				}
				else if (token.Equals("SkipEmptyRows", StringComparison.InvariantCultureIgnoreCase))
				{
					SkipEmptyRows = true;
				}
			}
		}

		private enum ExcelSourceType
		{
			Sheet,
			
			NamedRange,
			
			Table
		}
	}

	internal class NameValueViewModel : ActiveModel
	{
		private string _name;

		private string _value;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				SetProperty((System.Linq.Expressions.Expression<System.Func<string>>)(() => Name), ref _name, value);
			}
		}

		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				SetProperty((System.Linq.Expressions.Expression<System.Func<string>>)(() => Value), ref _value, value);
			}
		}
	}

	/// <summary>
	/// Holds a JSON path and turns it into a JSON connection string.
	/// </summary>
	internal class JsonDataSetViewModel : ActiveModel
	{
		private string _path;

		private Action<Action<ParameterInfo2>, string> _selectParameterFn;

		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				SetProperty(ref _path, value, null, "Path");
			}
		}

		public string ConnectionString
		{
			get
			{
				return BuildConnectionString().ToString();
			}
		}

		public JsonDataSetViewModel(Action<Action<ParameterInfo2>, string> selectParameterFn)
		{
			_selectParameterFn = selectParameterFn;
		}

		public GrapeCity.BI.Data.DataProviders.Json.JsonConnectionString BuildConnectionString()
		{
			// An absolute URI is stored in its normalized Uri.ToString form. Any other text, such
			// as a relative path, is stored as typed.
			if (Uri.TryCreate(Path, UriKind.Absolute, out var uri))
			{
				return new GrapeCity.BI.Data.DataProviders.Json.JsonConnectionString
				{
					Uri = uri.ToString()
				};
			}
			return new GrapeCity.BI.Data.DataProviders.Json.JsonConnectionString
			{
				Uri = Path
			};
		}

		public void SelectPathParameter()
		{
			// Same picker contract as the database model: the chosen parameter's DisplayValue
			// becomes Path.
			_selectParameterFn(delegate(ParameterInfo2 parameter)
			{
				Path = parameter.DisplayValue;
			}, "Path");
		}
	}

	/// <summary>
	/// Links one query tree editor to a list of query datasets. Selecting a dataset loads its Query
	/// into the editor, and picking a path in the editor writes it back into the selected dataset.
	/// </summary>
	internal class QueryDataSourceViewModel : ActiveModel, DataSourceWizard.IDataSetsProvider
	{
		IEnumerable<IDataSetItem> DataSourceWizard.IDataSetsProvider.DataSets
		{
			get
			{
				return DataSets?.Items;
			}
		}

		public DataSetListViewModel<QueryViewModel> DataSets { get; }

		public TreeQueryEditorViewModel QueryEditor { get; }

		private bool _preventPathUpdate;

		public QueryDataSourceViewModel(ParentViewModel validator, Action<Action<ParameterInfo2>, string> selectParameterFn, Func<Query, DataSourceWizard.QueryValidationSettings> getQueryValidationSettings)
		{
			QueryEditor = new TreeQueryEditorViewModel()
			{
				MultipleQueriesEnabled = false
			};
			// A new dataset starts with the path of the editor's first field, or null when the
			// editor has no fields.
			DataSets = new DataSetListViewModel<QueryViewModel>(() => new QueryViewModel(validator, QueryEditor, selectParameterFn, QueryEditor.Fields.FirstOrDefault()?.
					Path, getQueryValidationSettings
			));
			DataSets.Listen((x) => x.SelectedItem, () =>
			{
				// SetPath changes SelectedPath. Without the guard, the SelectedPath listener below
				// would write that same path back into the dataset and raise a change.
				_preventPathUpdate = true;
				QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
				_preventPathUpdate = false;
				var element = DataSets.SelectedItem;
				if (element == null)
				{
					return;
				}
				// Edits to the newly selected dataset's Query raise a change notification named
				// ".ctor" on this model.
				element.Listen(s => s.Query, () => RaisePropertyChanged(".ctor"));
			});
			// Loads the editor once for whatever is selected at construction. With no selection it
			// gets an empty path.
			_preventPathUpdate = true;
			QueryEditor.SetPath(DataSets.SelectedItem?.Query ?? string.Empty);
			_preventPathUpdate = false;
			QueryEditor.Listen(x => x.SelectedPath, () =>
			{
				if (_preventPathUpdate)
				{
					return;
				}
				// A path picked by the user is copied into the selected dataset's Query, followed
				// by the ".ctor" notification.
				DataSets.SelectedItem.Query = QueryEditor.SelectedPath;
				RaisePropertyChanged(".ctor");
			});
		}
	}
}
