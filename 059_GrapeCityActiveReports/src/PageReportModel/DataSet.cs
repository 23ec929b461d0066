namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Runtime.Serialization;
	using GrapeCity.ActiveReports.PageReportModel.Validation;
	using GrapeCity.ActiveReports.Rdl;
	using GrapeCity.ActiveReports.Rdl.Tools;
	using GrapeCity.ActiveReports.Core.Rdl.Serializers;
	using GrapeCity.Enterprise.Data.Expressions;
	using Res = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

	/// <summary>
	/// Summary description for DataSet.
	/// </summary>
	[Serializable, ToolboxItem(false)]
	[DebuggerDisplay("DataSet:{Name} DataSource: {Query.DataSourceName}")]
	public sealed class DataSet : IDataSet, IReportComponent, IComponent
	{
		private SharedDataSet _sharedDataSet;
		private IReportComponentContainer _parent;
		private bool _isDisposed;

		/// <summary>
		/// Default constructor
		/// </summary>
		public DataSet()
		{
		}

		internal ChildDataSetCollection ChildDataSets { get { return _childDataSets; } }
		ChildDataSetCollection _childDataSets = new ChildDataSetCollection();


		public FieldCollection Fields { get { return _fields; } }
		FieldCollection _fields = new FieldCollection();


		/// <summary>
		/// Specifies how to get data for the dataset.  The datasetInfo must specify a data source, a command for the data
		///   provider (e. g. SQL), and any command parameters required by the data source.
		/// </summary>
		public Query Query
		{
			get { return _query; }
			set { _query = value; }
		}
		Query _query = new Query();


		/// <summary>
		/// Reference to shared dataset in the report.
		/// </summary>
		public SharedDataSet SharedDataSet
		{
			get { return _sharedDataSet; }
			set { _sharedDataSet = value; }
		}


		/// <summary>
		/// Specifies how comparisons on string data should be performed. 
		/// </summary>
		public CaseSensitivity CaseSensitivity
		{
			get { return (_caseSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(CaseSensitivity)); _caseSensitivity = value; }
		}
		CaseSensitivity _caseSensitivity = CaseSensitivity.Auto;


		/// <summary>
		/// Specifies the collation to be used on string comparisons. 
		/// </summary>
		public string Collation
		{
			get { return (_collation); }
			// Null is stored as an empty string so callers can read Length without a null check.
			set { if (value == null) value = ""; _collation = value; }
		}
		string _collation = "";



		/// <summary>
		/// Specifies how comparisons of string data should treat characters with accents. 
		/// </summary>
		public AccentSensitivity AccentSensitivity
		{
			get { return (_accentSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(AccentSensitivity)); _accentSensitivity = value; }
		}
		AccentSensitivity _accentSensitivity = AccentSensitivity.Auto;


		/// <summary>
		/// Specifies how comparisons of string data should treat Hiragana and Katakana characters. 
		/// </summary>
		public KanatypeSensitivity KanatypeSensitivity
		{
			get { return (_kanatypeSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(KanatypeSensitivity)); _kanatypeSensitivity = value; }
		}
		KanatypeSensitivity _kanatypeSensitivity = KanatypeSensitivity.Auto;


		/// <summary>
		/// Specifies how comparisons on strings should treat full-width characters and half-width characters  
		/// </summary>
		public WidthSensitivity WidthSensitivity
		{
			get { return (_widthSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(WidthSensitivity)); _widthSensitivity = value; }
		}
		WidthSensitivity _widthSensitivity = WidthSensitivity.Auto;


		/// <summary>
		/// Filters to apply when obtaining data for the dataset.
		/// </summary>
		public IList<Filter> Filters { get { return _filters; } }
		IList<Filter> _filters = new List<Filter>();


		/// <summary>
		/// Filters provided by the user at report execution time to apply when obtaining data for the dataset.
		/// </summary>
		public IList<InteractiveFilter> InteractiveFilters { get { return _interactiveFilters; } }
		InteractiveFiltersCollection _interactiveFilters = new InteractiveFiltersCollection();


		/// <summary>
		/// Name of the dataset.
		/// </summary>
		public string Name
		{
			get { return (_name); }
			// Null becomes empty, so Validate reports a missing name rather than failing on a
			// null.
			set { if (value == null) value = ""; _name = value; }
		}
		string _name = "";


		public string Label
		{
			get { return (_label); }
			set { _label = (value == null) ? "" : value; }
		}
		string _label = "";

		
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();
			StringCollection fieldNames = new StringCollection();

			if (this.Name.Length == 0)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("DataSet", "Name");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			if (this.Query == null)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("DataSet", "Query");
				// Carries the owning dataset name from the context, if present, so the error can
				// be traced to its dataset.
				if (context.ContextualInformation.Contains("DataSet"))
					ex.Data["DataSet"] = context.ContextualInformation["DataSet"];
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			// An empty command is an error only for the listed SQL-style providers; other
			// providers may build data without command text, so they pass. Nothing is reported
			// when the context holds no DataSource.
			if (this.Query != null && (this.Query.CommandText == null || this.Query.CommandText.IsEmptyString))
			{
				var dataSource = context.ContextualInformation["DataSource"] as DataSource;
				if (dataSource != null && TreatEmptyCommandTextAsError(dataSource.ConnectionProperties.DataProvider))
				{
					var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("DataSet", "Query");
					if (context.ContextualInformation.Contains("DataSet"))
						ex.Data["DataSet"] = context.ContextualInformation["DataSet"];

					entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
				}
			}

			foreach (Field field in Fields)
			{
				// A field without a name is reported once and skipped, so it neither takes part in
				// the duplicate check nor is validated further.
				if (field.Name.Length == 0)
				{
					string msg = Res.VA_Field_NameMissing;
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					continue;
				}

				// Duplicates are matched case-sensitively by StringCollection.Contains; "Id" and
				// "ID" are both accepted. Each repeat after the first adds its own error.
				if (fieldNames.Contains(field.Name))
				{
					string msg = string.Format(Res.VA_TableOrMatrix_DuplicateNameInScope, field.Name);
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}

				// The name is recorded even for a duplicate, so a third copy is reported again.
				fieldNames.Add(field.Name);
				entries.AddRange(field.Validate(context));
			}

			if (this.Query != null)
				entries.AddRange(this.Query.Validate(context));

			foreach (ChildDataSet child in ChildDataSets)
			{
				entries.AddRange(child.Validate(context));
			}

			// FilterSource tells Filter.Validate which aggregate rules apply. It is added before
			// the filters and removed after them, so child validators below do not see it; Add
			// rather than an indexer means a key already present from an outer caller would be
			// passed to Add again.
			context.ContextualInformation.Add("FilterSource", "DataSet");
			foreach (Filter filter in this.Filters)
			{
				entries.AddRange(filter.Validate(context));
			}

			// The collection is validated through its own Validate and then again through
			// IValidateable when it implements it, so its entries can appear twice.
			entries.AddRange(_interactiveFilters.Validate(context));
			var validatableFilter = _interactiveFilters as IValidateable;
			if (validatableFilter != null)
				entries.AddRange(validatableFilter.Validate(context));
			context.ContextualInformation.Remove("FilterSource");

			return entries.ToArray();
		}

		private static bool TreatEmptyCommandTextAsError(string dataProviderName)
		{
			// Provider names are compared without regard to case, so "sql" and "Sql" both count as
			// SQL.
			return DataProviderIs(dataProviderName, "ODBC")
				|| DataProviderIs(dataProviderName, "SQL")
				|| DataProviderIs(dataProviderName, "ORACLE")
				|| DataProviderIs(dataProviderName, "MYSQL")
				|| DataProviderIs(dataProviderName, "POSTGRESQL")
				|| DataProviderIs(dataProviderName, "SQLITE")
				|| DataProviderIs(dataProviderName, "MSSQLITE")
				|| DataProviderIs(dataProviderName, "OLEDB");
		}
		private static bool DataProviderIs(string currentDataProvider, string dataProviderName)
		{
			return String.Equals(currentDataProvider, dataProviderName, StringComparison.InvariantCultureIgnoreCase);
		}

		/* -- Begin: IReportComponent implementation -- */

		IReportComponentContainer IReportComponent.Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		private EventHandler _disposed;

		event EventHandler IComponent.Disposed
		{
			add { _disposed += value; }
			remove { _disposed -= value; }
		}

		private ISite _site;

		[NonSerialized]
		private ISite _liveSite;

		ISite IComponent.Site
		{
			get { return _site; }
			set { _site = value; }
		}

		[OnSerializing]
		internal void OnSerializing(StreamingContext context)
		{
			// Before serialization the site is replaced by a serializable stub that keeps only its
			// Name, since a live designer site need not be serializable; services, container and
			// component are lost.
			_liveSite = _site;
			_site = (_site != null)
				? new SiteStub { Name = _site.Name }
				: null;
		}

		[OnSerialized]
		internal void OnSerialized(StreamingContext context)
		{
			_site = _liveSite;
			_liveSite = null;
		}

		[OnDeserializing]
		internal void OnDeserializing(StreamingContext context)
		{
		}

		void IDisposable.Dispose()
		{
			// Disposed is raised at most once; later calls return without raising it again.
			if (_isDisposed) return;

			// The handler is copied to a local so a concurrent unsubscribe cannot null it between
			// the check and the call.
			var disposed = _disposed;
			if (disposed != null)
			{
				disposed(this, EventArgs.Empty);
			}
			_isDisposed = true;
		}

		[Serializable]
		private class SiteStub : ISite
		{
			public object GetService(Type serviceType)
			{
				// The stub offers no services; every request returns null.
				return null;
			}

			public IComponent Component { get; private set; }

			public IContainer Container { get; private set; }

			public bool DesignMode { get; private set; }

			public string Name { get; set; }
		}

		/* -- End: IReportComponent implementation -- */
	}

	[Serializable]
	internal sealed class ChildDataSet : IChildDataSet
	{
		private FieldCollection _fields = new FieldCollection();
		private CaseSensitivity _caseSensitivity = CaseSensitivity.Auto;
		private string _collation = "";
		private KanatypeSensitivity _kanatypeSensitivity = KanatypeSensitivity.Auto;
		private WidthSensitivity _widthSensitivity = WidthSensitivity.Auto;
		private AccentSensitivity _accentSensitivity = AccentSensitivity.Auto;
		private string _name = "";
		private ChildDataSetCollection _childDataSets = new ChildDataSetCollection();

		/// <summary>
		/// Default constructor
		///</summary>
		public ChildDataSet()
		{
		}


		public ChildDataSetCollection ChildDataSets { get { return _childDataSets; } }

		public FieldCollection Fields { get { return _fields; } }

		/// <summary>
		/// Specifies how comparisons on string data should be performed. 
		/// </summary>
		public CaseSensitivity CaseSensitivity
		{
			get { return (_caseSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(CaseSensitivity)); _caseSensitivity = value; }
		}
		/// <summary>
		/// Specifies the collation to be used on string comparisons. 
		/// </summary>
		public string Collation
		{
			get { return (_collation); }
			set { if (value == null) value = ""; _collation = value; }
		}

		/// <summary>
		/// Specifies how comparisons of string data should treat characters with accents. 
		/// </summary>
		public AccentSensitivity AccentSensitivity
		{
			get { return (_accentSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(AccentSensitivity)); _accentSensitivity = value; }
		}

		/// <summary>
		/// Specifies how comparisons of string data should treat Hiragana and Katakana characters. 
		/// </summary>
		public KanatypeSensitivity KanatypeSensitivity
		{
			get { return (_kanatypeSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(KanatypeSensitivity)); _kanatypeSensitivity = value; }
		}

		/// <summary>
		/// Specifies how comparisons on strings should treat full-width characters and half-width characters  
		/// </summary>
		public WidthSensitivity WidthSensitivity
		{
			get { return (_widthSensitivity); }
			set { ValidationUtils.ValidateEnum(value, typeof(WidthSensitivity)); _widthSensitivity = value; }
		}

		/// <summary>
		/// Name of the child dataset used for joining data.
		/// </summary>
		public string Name
		{
			get { return (_name); }
			set { if (value == null) value = ""; _name = value; }
		}

		/// <summary>
		/// Child datasets follow the same field rules as DataSet but also check the name against
		/// the naming rules for datasets, and recurse into nested children with the same context.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();
			StringCollection fieldNames = new StringCollection();

			if (this.Name.Length == 0)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("ChildDataSet", "Name");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			else if (!context.NameValidator.ValidateName(Name, NameType.DataSet))
			{
				string msg = string.Format(Res.VA_ChildDataSet_NameInvalid1, this.Name);
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}

			foreach (Field field in Fields)
			{
				if (field.Name.Length == 0)
				{
					string msg = Res.VA_Field_NameMissing;
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					continue;
				}

				if (fieldNames.Contains(field.Name))
				{
					string msg = string.Format(Res.VA_TableOrMatrix_DuplicateNameInScope, field.Name);
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}

				fieldNames.Add(field.Name);
				entries.AddRange(field.Validate(context));
			}

			foreach (ChildDataSet child in ChildDataSets)
			{
				entries.AddRange(child.Validate(context));
			}
			return entries.ToArray();
		}
	}

	/// <summary>
	/// Command and parameters to obtain data for part of the report.
	/// </summary>
	[Serializable]
	public class Query : IValidateable
	{
		QueryCommandType _commandType;
		int _timeout;
		string _dataSourceName = "";
		ExpressionInfo _commandText = ExpressionInfo.EmptyString;
		readonly QueryParameterCollection _queryParameters = new QueryParameterCollection();

		/// <summary>
		/// Default constructor
		///</summary>
		public Query()
		{
		}

		/// <summary>
		/// Name of the data source defined for the report to obtain data from.
		/// </summary>
		public string DataSourceName
		{
			get { return (_dataSourceName); }
			set { _dataSourceName = (value == null) ? String.Empty : value; }
		}

		/// <summary>
		/// Specifies the type of command in CommandText
		/// </summary>
		public QueryCommandType CommandType
		{
			get { return _commandType; }
			set { ValidationUtils.ValidateEnum(value, typeof(QueryCommandType)); _commandType = value; }
		}

		/// <summary>
		/// Command to run in the data source.
		/// </summary>
		public ExpressionInfo CommandText
		{
			get { return _commandText; }
			set { _commandText = value; }
		}

		/// <summary>
		/// Collection of QueryParameter for the command for this dataset.
		/// </summary>
		public QueryParameterCollection QueryParameters
		{
			get { return _queryParameters; }
		}

		/// <summary>
		/// Timeout in seconds when requesting data from the data source.  -1 indicates no 
		/// timeout parameter is passed to the data provider and the processing extension will
		/// use it's default timeout.
		/// </summary>
		public int Timeout
		{
			get { return _timeout; }
			// The value is checked before it is stored, so a rejected value leaves the previous
			// timeout in place.
			set { ValidationUtils.ValidateInteger(value); _timeout = value; }
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			var entries = new List<ValidationEntry>();
			// CommandText may be an expression; it is checked here, while the empty check lives in
			// DataSet.Validate.
			ExpressionValidator.CheckExpression(CommandText, entries, context, "InvalidQueryCommandTextExpression", new object[] { "Query", "CommandText", CommandText }, this);
			foreach (QueryParameter param in this.QueryParameters)
			{
				entries.AddRange(param.Validate(context));
			}
			return entries.ToArray();
		}
	}

	/// <summary>
	/// A named value calculated for each row in the dataset at report execution time.
	/// </summary>
	[Serializable]
	public class Field : IValidateable
	{
		string _dataField = "";
		ExpressionInfo _value = ExpressionInfo.EmptyString;
		string _name = "";

		/// <summary>
		/// Default constructor
		///</summary>
		public Field()
		{
		}

		/// <summary>
		/// A null value is replaced by the empty expression so Value is never null; name and
		/// dataField are stored as given and may be null, unlike through the setters.
		/// </summary>
		public Field(string name, string dataField, ExpressionInfo value)
		{
			if (value == null)
				value = ExpressionInfo.EmptyString;
			_name = name;
			_dataField = dataField;
			_value = value;
		}

		/// <summary>
		/// Specifies the value from the DataReader or Report object model.  If a DataField is specified, it takes precedence over a Value.
		/// </summary>
		public string DataField
		{
			get { return (_dataField); }
			set { if (value == null) value = ""; _dataField = value; }
		}

		/// <summary>
		/// Specifies the value expression.  If a DataField is specified, it takes precedence over a Value.
		/// </summary>
		public ExpressionInfo Value
		{
			get { return (_value); }
			set { if (value == null) value = ExpressionInfo.EmptyString; _value = value; }
		}

		/// <summary>
		/// The field name.  The name must conform to the identifier syntax and not be a Reserved Word or 
		/// collection member and must be unique in the scope of the Fields.  The Fields can 
		/// be referenced as Fields!&lt;Fields.Name&gt;.&lt;property&gt; within expressions. 
		/// </summary>
		public string Name
		{
			get { return (_name); }
			set { if (value == null) value = ""; _name = value; }
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();
			// Exactly one of DataField and Value must be set: the comparison is true both when
			// neither is supplied and when both are, and either case is reported as one error. A
			// null Value counts as empty here, though the setter never stores null.
			if ((string.IsNullOrEmpty(this.DataField) == (this.Value == null || this.Value.IsEmptyString)))
			{
				string msg = string.Format(Res.VA_Field_MustSupplyDataFieldOrValue, this.Name);
				Rdl.Validation.ValidationReportException rex = new Rdl.Validation.ValidationReportException(Rdl.Validation.ValidationReportException.ErrorCodes.InvalidFieldElement, msg);
				rex.Data["Field"] = this.Name;
				if (context.ContextualInformation.Contains("DataSet"))
					rex.Data["DataSet"] = context.ContextualInformation["DataSet"];
				entries.Add(new ValidationEntry(Severity.Error, msg, rex, this));
			}
			ExpressionValidator.CheckExpression(
				Value,
				entries,
				context,
				"InvalidFieldValueExpression",
				new object[] { "Field", this.Name, Value },
				this);
			// Aggregates in a field value only produce a warning, not an error.
			if (Value != null && !Value.IsEmptyString && Value.ContainsAggregates())
			{
				string msg = string.Format(Res.VA_Field_NoAggregateExpression2, this.Name, this.Value);
				entries.Add(new ValidationEntry(Severity.Warning, msg, new InvalidOperationException(msg), this));
			}
			return entries.ToArray();
		}
	}


	/// <summary>
	/// Applies a filter expression to data.
	/// </summary>
	[Serializable]
	public sealed class Filter : IValidateable
	{
		FilterOperator _operator;
		ExpressionInfo _filterExpression = ExpressionInfo.EmptyString;
		readonly ExpressionInfoCollection _filterValues = new ExpressionInfoCollection(); // of FilterValue

		/// <summary>
		/// Default constructor
		/// </summary>
		public Filter()
		{
		}

		/// <summary>
		/// Specifies an expression used in each record to test filtering criteria.
		/// </summary>
		public ExpressionInfo FilterExpression
		{
			get { return (_filterExpression); }
			set { _filterExpression = value; }
		}

		/// <summary>
		/// Specifies the relational operator to be used when testing a data record.
		/// </summary>
		public FilterOperator Operator
		{
			get { return (_operator); }
			set { ValidationUtils.ValidateEnum(value, typeof(FilterOperator)); _operator = value; }
		}

		/// <summary>
		/// Specifies one or more literal or expression values to use in the filter expression test.
		/// </summary>
		public IList<ExpressionInfo> FilterValues { get { return _filterValues; } }

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();
			string filterSource = "";
			if (FilterExpression == null || FilterExpression.IsEmptyString)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("Filter", "FilterExpression");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			if (this.FilterValues.Count == 0)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("Filter", "FilterValues");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			// Every operator other than Between and In takes exactly one value; zero values
			// therefore yield both this error and the missing FilterValues error above.
			if (this.Operator != FilterOperator.Between && this.Operator != FilterOperator.In && this.FilterValues.Count != 1)
			{
				string msg = Res.VA_Filter_OperatorRequiresOneValue;
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}

			// Between needs exactly two values, e.g. a lower and an upper bound; one or three
			// values are both errors.
			if (this.Operator == FilterOperator.Between && this.FilterValues.Count != 2)
			{
				string msg = Res.VA_Filter_BetweenRequiresTwoValues;
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}

			// Already covered by the empty check above, so an In filter with no values produces
			// two entries.
			if (this.Operator == FilterOperator.In && this.FilterValues.Count < 1)
			{
				string msg = Res.VA_Filter_InRequiresAtLeastOneValue;
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}

			if (context.ContextualInformation.Contains("FilterSource"))
			{
				filterSource = context.ContextualInformation["FilterSource"] as string;
			}

			ExpressionValidator.CheckExpression(
				this.FilterExpression,
				entries,
				context,
				"InvalidFilterExpression",
				new object[] { "Filter", "FilterExpression", this.FilterExpression },
				Severity.Error, this, false);

			if (!string.IsNullOrEmpty(filterSource))
			{
				// Dataset and data region filters run against detail rows, so an aggregate in the
				// filter expression is an error there; the comparison ignores case, so "DataSet"
				// as pushed by DataSet.Validate matches.
				if (string.Compare(filterSource, "dataset", true, CultureInfo.InvariantCulture) == 0
					|| string.Compare(filterSource, "dataregion", true, CultureInfo.InvariantCulture) == 0)
				{
					if (FilterExpression != null && FilterExpression.ContainsAggregates())
					{
						string msg = string.Format(Res.VA_Filter_NoAggregates, this.FilterExpression);
						entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					}
				}
				else if (string.Compare(filterSource, "grouping", true, CultureInfo.InvariantCulture) == 0)
				{
					// Unlike the dataset branch there is no null test here, so a null
					// FilterExpression under a grouping source depends on how
					// ContainsRunningValueOrRowNumber is resolved for null.
					if (FilterExpression.ContainsRunningValueOrRowNumber())
					{
						string msg = string.Format(Res.VA_Filter_NoRunningValueOrRowNumber, this.FilterExpression);
						entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					}
				}
			}

			foreach (ExpressionInfo fv in this.FilterValues)
			{
				// Empty values are skipped here but still counted by the value-count checks above.
				if (fv.IsEmptyString)
					continue;

				ExpressionValidator.CheckExpression(
					fv,
					entries,
					context,
					"InvalidFilterExpressionValueExpression",
					new object[] { "Filter", "Value", fv },
					Severity.Error, this, false);

				// filterSource may be null if the context entry was not a string; the earlier
				// IsNullOrEmpty guard protects the expression checks, but this Length access does
				// not.
				if (filterSource.Length > 0)
				{
					if (string.Compare(filterSource, "dataset", true, CultureInfo.InvariantCulture) == 0
						|| string.Compare(filterSource, "dataregion", true, CultureInfo.InvariantCulture) == 0)
					{
						if (fv.ContainsAggregates())
						{
							string msg = string.Format(Res.VA_Filter_NoAggregates, fv);
							entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
						}
					}
					else if (string.Compare(filterSource, "grouping", true, CultureInfo.InvariantCulture) == 0)
					{
						if (fv.ContainsRunningValueOrRowNumber())
						{
							string msg = string.Format(Res.VA_Filter_NoRunningValueOrRowNumber, fv);
							entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
						}
					}
				}
			}

			// The numeric checks for TopN, BottomN and the percent operators apply only to page
			// reports.
			if (context.Mode == ValidationMode.PageReport)
			{
				if (this.Operator == FilterOperator.TopN || this.Operator == FilterOperator.BottomN)
				{
					foreach (ExpressionInfo fe in this.FilterValues)
					{
						int i;
						// A literal is accepted if it parses as an int; otherwise it is still
						// accepted when its ResultType is Integer. "10" passes, "10.5" fails
						// unless typed as integer.
						if (!fe.IsExpression && !int.TryParse((string)fe, out i) // legacy value is invalid
							&& fe.ResultType != ExpressionResultType.Integer)
						{
							string msg = string.Format(Res.VA_Filter_TopBottomNValueRequiresInt, fe);
							entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
						}
					}
				}

				if (this.Operator == FilterOperator.TopPercent || this.Operator == FilterOperator.BottomPercent)
				{
					foreach (ExpressionInfo fe in this.FilterValues)
					{
						float val;
						// Percent literals are parsed with the invariant culture, so "12.5" passes
						// and "12,5" only passes via NumberStyles.Any grouping rules; an Integer
						// or Float result type also passes.
						if (!fe.IsExpression && !float.TryParse((string)fe, NumberStyles.Any, CultureInfo.InvariantCulture, out val)// legacy value is invalid
							&& fe.ResultType != ExpressionResultType.Integer && fe.ResultType != ExpressionResultType.Float)
						{
							string msg = string.Format(Res.VA_Filter_TopBottomPercentValueRequiresNumber, fe);
							entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
						}
					}
				}
			}

			return entries.ToArray();
		}
	}

	/// <summary>
	/// Named parameter for a command.
	/// </summary>
	[Serializable]
	public sealed class QueryParameter : IValidateable
	{
		string _name = "";
		ExpressionInfo _value = ExpressionInfo.EmptyString;

		/// <summary>
		/// Default constructor
		///</summary>
		public QueryParameter()
		{
		}

		/// <summary>
		/// Parameter value.
		/// </summary>
		public ExpressionInfo Value
		{
			get { return (_value); }
			set { _value = value; }
		}

		/// <summary>
		/// Name of query parameter.
		/// </summary>
		public string Name
		{
			get { return (_name); }
			set { if (value == null) value = ""; _name = value; }
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();

			if (Name.Length == 0)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("QueryParameter", "Name");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			// Value has no null guard in its setter, so null is possible and is reported as
			// missing; the empty expression is neither checked nor reported.
			if (Value == null)
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("QueryParameter", "Value");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			else if (Value != ExpressionInfo.EmptyString)
			{
				ExpressionValidator.CheckExpression(
					Value, 
					entries,
					context, 
					"InvalidQueryParameterValueExpression",
					new object[] { "QueryParameter", this.Name, Value },
					this);
				// Query parameters are evaluated before rows exist, so they may not use aggregates
				// or refer to fields.
				if (Value.ContainsAggregates() || Value.ReferencesFields())
				{
					string msg = string.Format(Res.VA_QueryParameterAggregateOrFieldExpression, Name, Value);
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}
			}
			return entries.ToArray();
		}
	}

	/// <summary>
	/// Define a shared dataset for a report.  A shared data set provides Query-related information for a report that is defined 
	/// as a separate object in the report server.  
	/// </summary>
	[Serializable]
	public sealed class SharedDataSet : IValidateable
	{
		string _sharedDataSetReference;

		readonly QueryParameterCollection _queryParameters = new QueryParameterCollection();


		/// <summary>
		/// Reference to a report server shared dataset definition for the report.
		/// </summary>
		public string SharedDataSetReference
		{
			get
			{
				return _sharedDataSetReference;
			}
			set
			{
				_sharedDataSetReference = value;
			}
		}

		public QueryParameterCollection QueryParameters
		{
			get { return _queryParameters; }
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> entries = new List<ValidationEntry>();

			// Null and empty references are both reported as missing; query parameters are not
			// validated here.
			if (string.IsNullOrEmpty(this._sharedDataSetReference))
			{
				var ex = Rdl.Validation.ValidationReportException.MissingRequiredElement("SharedDataSet", "SharedDataSetReference");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			return entries.ToArray();
		}
	}

	/// <summary>
	/// This is a sequence of data sets used in a report.
	/// </summary>
	[Serializable]
	public sealed class DataSetCollection : Collection<IDataSet>
	{
		internal DataSetCollection()
		{
		}
	}
}
