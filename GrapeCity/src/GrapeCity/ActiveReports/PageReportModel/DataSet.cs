/*
 * Models a report data set: the query that fills it, the fields it exposes, the filters applied to
 * its rows, collation settings, nested child data sets and an optional shared data set reference.
 * It also acts as a designer component, with a parent container, a site and a Disposed event.
 * Validate first runs its own checks, then gathers entries from every field, the query, each child
 * set and each filter, and sets a FilterSource of DataSet in the context while the filters run.
 * Serialization hooks swap the site for an object that keeps only the site's name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	[Serializable(), ToolboxItem(false)]
	[DebuggerDisplay("DataSet:{Name} DataSource: {Query.DataSourceName}")]
	public sealed class DataSet : IDataSet, IReportComponent, IComponent, IDisposable, IBaseDataSet, IValidateable
	{
		/// <summary>
		/// Kept only as a reference here; Validate does not check it.
		/// </summary>
		private SharedDataSet _sharedDataSet;

		private IReportComponentContainer _parent;

		private bool _isDisposed;

		private EventHandler _disposed;

		private ISite _site;

		/// <summary>
		/// Holds the real site while serialization writes the name-only object held in _site; it is
		/// excluded from the stream and cleared afterwards.
		/// </summary>
		[NonSerialized]
		private ISite _liveSite;

		private FieldCollection _fields;

		private Query _query;

		private CaseSensitivity _caseSensitivity;

		private string _collation;

		private KanatypeSensitivity _kanatypeSensitivity;

		private WidthSensitivity _widthSensitivity;

		private AccentSensitivity _accentSensitivity;

		private IList<Filter> _filters;

		private string _name;

		private ChildDataSetCollection _childDataSets;

		internal ChildDataSetCollection ChildDataSets
		{
			get
			{
				return _childDataSets;
			}
		}

		public FieldCollection Fields
		{
			get
			{
				return _fields;
			}
		}

		public Query Query
		{
			get
			{
				return _query;
			}
			set
			{
				_query = value;
			}
		}

		public SharedDataSet SharedDataSet
		{
			get
			{
				return _sharedDataSet;
			}
			set
			{
				_sharedDataSet = value;
			}
		}

		public CaseSensitivity CaseSensitivity
		{
			get
			{
				return _caseSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(CaseSensitivity));
				_caseSensitivity = value;
			}
		}

		public string Collation
		{
			get
			{
				return _collation;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_collation = value;
			}
		}

		public AccentSensitivity AccentSensitivity
		{
			get
			{
				return _accentSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(AccentSensitivity));
				_accentSensitivity = value;
			}
		}

		public KanatypeSensitivity KanatypeSensitivity
		{
			get
			{
				return _kanatypeSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(KanatypeSensitivity));
				_kanatypeSensitivity = value;
			}
		}

		public WidthSensitivity WidthSensitivity
		{
			get
			{
				return _widthSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(WidthSensitivity));
				_widthSensitivity = value;
			}
		}

		public IList<Filter> Filters
		{
			get
			{
				return _filters;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_name = value;
			}
		}

		/// <summary>
		/// Query starts as a new Query rather than null, so Query.DataSourceName can be read at
		/// once; Filters starts as an empty List that callers fill.
		/// </summary>
		public DataSet()
		{
			_caseSensitivity = CaseSensitivity.Auto;
			_collation = "";
			_kanatypeSensitivity = KanatypeSensitivity.Auto;
			_widthSensitivity = WidthSensitivity.Auto;
			_accentSensitivity = AccentSensitivity.Auto;
			_fields = new FieldCollection();
			_name = "";
			_query = new Query();
			_filters = new List<Filter>();
			_childDataSets = new ChildDataSetCollection();
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			StringCollection stringCollection = new StringCollection();
			// Unlike ChildDataSet, the name is only checked for presence; no NameValidator rule is
			// applied.
			if (Name.Length == 0)
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("DataSet", "Name");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			// A null query or an empty DataSourceName is reported as a missing Query.
			// Query.Validate later reports an empty DataSourceName again at its own level, so a
			// non-null query with an empty DataSourceName yields two entries.
			if (Query == null || string.IsNullOrEmpty(Query.DataSourceName))
			{
				ValidationReportException validationReportException2 = ValidationReportException.MissingRequiredElement("DataSet", "Query");
				list.Add(new ValidationEntry(Severity.Error, validationReportException2.Message, validationReportException2, this));
			}
			if (this.Query != null)
			{
				// Empty command text is an error only when the context holds a DataSource under
				// the "DataSource" key and its DataProvider is ODBC, ORACLE, SQL or OLEDB,
				// compared ignoring case. For example, provider "sql" with no command text adds a
				// missing-Query entry, while any other provider passes this check.
				if (Query.CommandText == null || Query.CommandText.IsEmptyString)
				{
					object obj = context.ContextualInformation["DataSource"];
					DataSource dataSource = obj as DataSource;
					if (dataSource != null)
					{
						string dataProvider = dataSource.ConnectionProperties.DataProvider;
						if (string.Compare("ODBC", dataProvider, true) == 0 || string.Compare("ORACLE", dataProvider, true) == 0 || string.Compare("SQL", dataProvider, true) == 0 || string.Compare("OLEDB", dataProvider, true) == 0)
						{
							ValidationReportException validationReportException3 = ValidationReportException.MissingRequiredElement("DataSet", "Query");
							list.Add(new ValidationEntry(Severity.Error, validationReportException3.Message, validationReportException3, this));
						}
					}
				}
			}
			foreach (Field field in Fields)
			{
				if (field.Name.Length == 0)
				{
					string bptu_ = Resources.bptu;
					list.Add(new ValidationEntry(Severity.Error, bptu_, new InvalidOperationException(bptu_), this));
				}
				else
				{
					if (stringCollection.Contains(field.Name))
					{
						string text = string.Format(Resources.bpok, field.Name);
						list.Add(new ValidationEntry(Severity.Error, text, new InvalidOperationException(text), this));
					}
					stringCollection.Add(field.Name);
					list.AddRange(field.Validate(context));
				}
			}
			if (this.Query != null)
			{
				list.AddRange(this.Query.Validate(context));
			}
			foreach (ChildDataSet childDataSet in ChildDataSets)
			{
				list.AddRange(childDataSet.Validate(context));
			}
			// Filter.Validate reads this key to apply the data set rules, so aggregates in filter
			// expressions or values are rejected. The key is removed afterwards so that it does
			// not affect later validations.
			context.ContextualInformation.Add("FilterSource", "DataSet");
			foreach (Filter filter in Filters)
			{
				list.AddRange(filter.Validate(context));
			}
			context.ContextualInformation.Remove("FilterSource");
			return list.ToArray();
		}

		IReportComponentContainer IReportComponent.Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate, which Dispose invokes.
		/// </summary>
		event EventHandler IComponent.Disposed
		{
			add
			{
				_disposed = (EventHandler)Delegate.Combine(_disposed, value);
			}
			remove
			{
				_disposed = (EventHandler)Delegate.Remove(_disposed, value);
			}
		}

		ISite IComponent.Site
		{
			get
			{
				return _site;
			}
			set
			{
				_site = value;
			}
		}

		[System.Runtime.Serialization.OnSerializing]
		internal void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{
			// Replaces the live site with a SiteStub that keeps only its name, so the designer's
			// site is not serialized. The live site is put back once serialization is done.
			this._liveSite = _site;
			this._site = (_site != null) ? (new SiteStub() { Name = _site.Name }) : null;
		}

		/// <summary>
		/// Restores the designer's site saved by OnSerializing and drops the extra reference.
		/// </summary>
		[System.Runtime.Serialization.OnSerialized]
		internal void OnSerialized(System.Runtime.Serialization.StreamingContext context)
		{
			this._site = _liveSite;
			this._liveSite = null;
		}

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
		}

		/// <summary>
		/// After the first call sets the flag, later calls return without raising Disposed again.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_isDisposed)
			{
				return;
			}
			EventHandler disposed = _disposed;
			if (disposed != null)
			{
				disposed(this, EventArgs.Empty);
			}
			_isDisposed = true;
		}

		/// <summary>
		/// Minimal serializable site that is written in place of the designer's site. Only Name is
		/// kept; Component and Container stay null, DesignMode stays false, and GetService returns
		/// null for every type.
		/// </summary>
		[Serializable()]
		private class SiteStub : ISite, IServiceProvider
		{
			public IComponent Component
			{
				get;
				private set;
			}

			public IContainer Container
			{
				get;
				private set;
			}

			public bool DesignMode
			{
				get;
				private set;
			}

			public string Name
			{
				get;
				set;
			}

			public object GetService(Type serviceType)
			{
				return null;
			}
		}
	}
}
