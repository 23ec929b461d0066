/*
 * Points a data set at a shared data set by reference and carries the query parameters to pass to
 * it. Validate only requires the reference; the parameters are not validated here.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
	[Serializable]
	public sealed class SharedDataSet : IValidateable
	{
		private string _sharedDataSetReference;

		private readonly QueryParameterCollection _queryParameters;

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
			get
			{
				return _queryParameters;
			}
		}

		public SharedDataSet()
		{
			_queryParameters = new QueryParameterCollection();
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			// Null and empty references are both reported, since the setter stores null as given
			// and the constructor sets no default.
			if (string.IsNullOrEmpty(_sharedDataSetReference))
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("SharedDataSet", "SharedDataSetReference");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			return list.ToArray();
		}
	}
}
