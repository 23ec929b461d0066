/*
 * Describes a named report data source and checks it together with its connection settings.
 * Validate reports a missing name. It also reports a data source that has both a reference and a
 * non-empty connect string. It then puts the data source name into the context's contextual
 * information under the DataSource key, runs ConnectionProperties.Validate, and removes the key
 * again.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections;

	using GrapeCity.ActiveReports.Rdl.AssemblyResources;
	using GrapeCity.ActiveReports.Rdl.Validation;

	using ArrayList = System.Collections.ArrayList;

	[Serializable]
	public class DataSource : IValidateable
	{
		bool _transaction;
		ConnectionProperties _connectionProperties = null;
		string _dataSourceReference = "";
		string _name = "";

		public DataSource()
		{

		}

		public bool Transaction
		{
			get { return _transaction; }
			set { _transaction = value; }
		}

		public ConnectionProperties ConnectionProperties
		{
			// Creates the settings object on first read, so this getter never returns null, even
			// after null has been assigned.
			get { return _connectionProperties ??= new ConnectionProperties(); }
			set { _connectionProperties = value; }
		}

		public string DataSourceReference
		{
			get
			{
				return _dataSourceReference;
			}
			set
			{
				if (value == null)
					value = "";
				_dataSourceReference = value;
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
					value = "";
				_name = value;
			}
		}

		

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var result = new ArrayList();

			if (Name.Length == 0)
			{
				var e = ValidationReportException.MissingRequiredElement(nameof(DataSource), nameof(Name));
				result.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			// Having a DataSourceReference and a non-empty connect string at the same time is
			// reported as an error. The message is a resource string formatted with the data
			// source name.
			if (DataSourceReference?.Length > 0 
			 && ConnectionProperties != null 
			 && !ConnectionProperties.ConnectString.IsEmptyString)
			{
				var message = string.Format(Resources.eed, Name);
				result.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// The key is added just before the nested validation and removed just after it, so
			// only ConnectionProperties.Validate sees this name as its data source.
			context.ContextualInformation.Add(nameof(DataSource), Name);
			result.AddRange(ConnectionProperties.Validate(context));
			context.ContextualInformation.Remove(nameof(DataSource));

			return (ValidationEntry[])result.ToArray(typeof(ValidationEntry));
		}
	}
}
