using System;
using System.Data;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Properties;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.IO;


namespace GrapeCity.ActiveReports.Data
{
	/// <doc>
	/// <example>
	///  This example will display all the data from the csv file into a report.
	/// <code lang="cs">
	/// var report = new ActiveReport();
	/// // set and load the data source to work with
	/// var csv = new CsvDataSource();
	/// report.DataSource = csv;
	/// // set the data source properties
	/// report.DataSource.ConnectionString = @"Data Source = Address.csv; Format = GrapeCity.ActiveReports.Data.CsvConnectionStringFormat2";
	/// // create a text box and set its DataField
	/// var textbox = new Label();
	/// report.Sections[SectionType.Detail].Controls.Add(textbox);
	/// // set the expression to render the csv data
	/// textbox.Text = "= Fields(\"Address1\")";
	/// // create a page report and set its DataSource
	/// var pageReport = new PageReport(report.Document);
	/// // run the report so that the report uses the data to render
	/// pageReport.Run();
	/// // display the PageReport
	/// viewer1.Load(pageReport.Document);
	/// </code>
	/// </example>
	/// </doc>

	/// <summary>
	/// Represents a data source for a csv file.
	/// </summary>
	public class CsvDataSource : DataSourceBase, IQueryParameterSource, IXmlPersistable, IDbConnectionFactory, IDisposable
	{
		private CsvRecordReader _reader;

		private bool _eof;

		internal CsvRecordReader Reader
		{
			get { return _reader; }
		}

        public CsvDataSource()
		{
		}

		/// <summary>
		/// A function to return resource stream. When this function is not set, DefaultResourceLocator is used.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<string, Stream> ResourceLocator { get; set; }

		/// <summary>
		/// Loads the csv file.
		/// </summary>
		[Obsolete("This is obsolete and will be removed in the next version")]
		public void Load(Func<string, Stream> getStream = null)
		{
			if (getStream != null)
			{
				this.ResourceLocator = getStream;
			}
			// Each call builds a new reader, and the previous one is disposed here. EOF is
			// only set by the next Read.
			if (_reader != null)
			{
				_reader.Dispose();
			}
			_reader = new CsvRecordReader(this);
			_eof = false;
		}

		/// <summary>
		/// Gets the file path of the csv data.
		/// </summary>
		internal string FilePath
		{
			get { return _reader == null ? string.Empty : _reader.FilePath; }
		}

		/// <summary>
		/// Checks If the current record is the last in the collection. 
		/// </summary>
		[Browsable(false)]
		public bool EOF
		{
			get { return _eof; }
		}

		/// <summary>
		/// Moves the current position to the first record in the collection. 
		/// </summary>
		public void MoveFirst(ResourceLocator resourceLocator = null)
		{
			Func<string, Stream> getStream = null;
			if (resourceLocator != null)
			{
				getStream = path => resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
			}

			Load(getStream);

			// Load is done first so the reader exists. EOF is true when the file yields no record.
			_eof = !_reader.Read();
		}

		/// <summary>
		/// Moves the current position to the next record in the collection. 
		/// </summary>
		public void MoveNext()
		{
			_eof = !_reader.Read();
		}

		/// <summary>
		/// Gets the value of the specified field in the current record. 
		/// </summary>
		/// <param name="name">The field's name.</param>
		/// <returns>The value of the specified field.</returns>
		public object Field(string name)
		{
			// The reader must exist (after MoveFirst or Load). Unknown names return null.
			var index = _reader.FindIndexColumn(name);
			if (index != -1) return _reader.GetValue(index);
			return null;

		}

		/// <summary>
		/// Retrieves the columns. 
		/// </summary>
		/// <returns>A list of the names of the columns.</returns>
		public List<string> GetColumns()
		{
			var columns = new List<string>();
			for (int i = 0; i < _reader.FieldCount; i++)
				columns.Add(_reader.GetName(i));
			return columns;
		}

		string IQueryParameterSource.ParamQuery
		{
			get
			{
				// CSV sources expose no parameter placeholders.
				return string.Empty;
			}
		}

		void IXmlPersistable.XmlWrite(XmlDocument xmlDoc, XmlElement parent)
		{
			XmlElement el = xmlDoc.CreateElement("CsvDataSource");
			parent.AppendChild(el);

			XmlAttribute attr = xmlDoc.CreateAttribute("ConnectionString");
			attr.Value = this.ConnectionString;
			el.Attributes.Append(attr);
		}

		void IXmlPersistable.XmlRead(XmlNode node)
		{
			XmlAttribute attr = node.Attributes["ConnectionString"];
			if (attr != null)
			{
				this.ConnectionString = attr.Value;
			}
		}

		IDbConnection IDbConnectionFactory.CreateConnection()
		{
			return new CsvDataConnection(this);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), System.Obsolete("Don't use this to avoid unexpected behavior.")]
		public IDbCommand CreateCommand(string commandText)
		{
			return new CsvDataCommand(this);
		}

		IDbCommand IDbConnectionFactory.CreateCommand(string parCommandText, IDbConnection connection)
		{
			return new CsvDataCommand(this);
		}

		/// <summary>
		/// Gets or sets the connection string used to connect to the 
		/// data source.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// The stored value is not read anywhere in this class. Commands are built from the data
		/// source object.
		/// </summary>
		string IDbConnectionFactory.CommandText { get; set; }

		int IDbConnectionFactory.CommandTimeout { get; set; }

		/// <summary>
		/// Releases the resources used by this CsvDataSource.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes this instance and its _reader
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_reader != null)
				{
					_reader.Dispose();
				}
			}
		}
	}
}
