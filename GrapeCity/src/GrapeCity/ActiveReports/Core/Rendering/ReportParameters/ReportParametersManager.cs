/*
 * Holds a report's parameter collection with two caller-supplied lookups: one resolves a data set
 * by name, the other produces that data set's records. RefreshParameterData uses the lookups to
 * rebuild data-bound default and valid value lists, then validates each parameter.
 * ValidateAndResolveValues starts validation only from parameters that depend on no others.
 * ValidateQueryParameters turns the first invalid query parameter into a ReportParameterException.
 * The internal GetDataSet and GetRecordSet give extension methods the same lookups.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// This class represents an s2008::ReportParameterDefCollection.
	/// </summary>
	public sealed class ReportParametersManager : IReportParametersManager
	{
		private readonly ParameterCollection _parameters;

		private readonly Func<IDataSet, IEnumerable<Record>> _getRecordSet;
		private readonly Func<string, IDataSet> _getDataSetFn;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="parameters"></param>
		/// <exception cref="ArgumentNullException"></exception>
		/// <param name="getRecordSet"></param>
		/// <param name="getDataSet"></param>
		public ReportParametersManager(ParameterCollection parameters, System.Func<IDataSet, IEnumerable<Record>> getRecordSet, Func<string, IDataSet> getDataSet)
		{
			// Neither delegate is null-checked; the constructor requires only the parameter
			// collection.
			_getDataSetFn = getDataSet;
			_getRecordSet = getRecordSet;

			_parameters = parameters ?? throw new ArgumentNullException("parameters");
		}

		/// <summary>
		/// Gets ParameterCollection
		/// </summary>
		public ParameterCollection Parameters
		{
			get { return _parameters; }
		}

		/// <summary>
		/// Validate all the parameters which have no query parameter dependencies
		/// </summary>
		public void ValidateAndResolveValues()
		{
			foreach (Parameter p in _parameters)
			{
				// A null or empty dependency list marks a root; this loop never calls validation
				// directly on a parameter that depends on others.
				if (p.MyDependencies == null || p.MyDependencies.Count == 0)
				{
					p.ValidateAndUpdateDependents();
				}
			}
		}

		/// <summary>
		/// Validate all the parameters which have query parameter dependencies
		/// </summary>
		public void ValidateQueryParameters()
		{
			foreach (Parameter p in _parameters)
			{
				// Parameters not flagged as query parameters are skipped whatever their validity.
				if (!p.QueryParameter)
					continue;

				if (!p.IsValid)
				{
					// Falls back to the generic resource message when the parameter supplies none.
					// The parameter is named by its prompt, or by its name when the prompt is
					// empty, and that text travels in the exception's Data under "Parameter".
					var msg = !string.IsNullOrEmpty(p.ErrorMessage)
						? p.ErrorMessage
						: GrapeCity.ActiveReports.Rendering.Properties.Resources.ParameterValueIsNotValid;
					var parameterName = string.IsNullOrEmpty(p.Prompt) ? p.Name : p.Prompt;
					// An invalid parameter still reporting NoErrors becomes UnknownError, so
					// GetErrorCode, which has no case for NoErrors, is never handed it.
					var errorCode = p.ValidationState != ParameterValidationError.NoErrors
						? GetErrorCode(p.ValidationState)
						: ReportParameterException.ErrorCodes.UnknownError;
					var ex = new ReportParameterException(msg, (ReportParameterException.ErrorCodes) errorCode)
					{
						Data =
						{
							["Parameter"] = parameterName
						}
					};
					// Only the first invalid query parameter in collection order is reported.
					throw ex;
				}
			}
		}

		/// <summary>
		/// Maps each validation error to the error code of the same name; any value without a case,
		/// NoErrors included, throws InvalidOperationException.
		/// </summary>
		private static ReportParameterException.ErrorCodes GetErrorCode(ParameterValidationError validationError)
		{
			switch (validationError)
			{
				case ParameterValidationError.BlankValueAssignedToNonBlankParameter:
					return ReportParameterException.ErrorCodes.BlankValueAssignedToNonBlankParameter;
				case ParameterValidationError.InvalidDataTypeForParameter:
					return ReportParameterException.ErrorCodes.InvalidDataTypeForParameter;
				case ParameterValidationError.NullValueAssignedToNonNullableParameter:
					return ReportParameterException.ErrorCodes.NullValueAssignedToNonNullableParameter;
				case ParameterValidationError.ParameterValueIsNotValid:
					return ReportParameterException.ErrorCodes.ParameterValueIsNotValid;
				case ParameterValidationError.ParameterNotValidated:
					return ReportParameterException.ErrorCodes.ParameterNotValidated;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Reload data source bindings of parameter values.
		/// </summary>
		public void RefreshParameterData()
		{
			// Parameters are refreshed in collection order. Each data set reference triggers its
			// own lookup and record read, even when two parameters name the same data set.
			foreach (Parameter p in _parameters)
			{
				var defValue = p.RdlParameter.DefaultValue;
				if (defValue != null)
				{
					// Only a default value bound to a named data set is reloaded; literal default
					// lists stay as they are.
					if ( (defValue.DataSetReference != null) && (!string.IsNullOrEmpty(defValue.DataSetReference.DataSetName)) )
					{
						var dataSet = _getDataSetFn(defValue.DataSetReference.DataSetName);
						var records = _getRecordSet( dataSet );
						// Records become value entries through the reference's label and value
						// fields.
						var values = ParameterValueHelpers.SaveParameterValues(p, records, dataSet,
							defValue.DataSetReference.LabelField,
							defValue.DataSetReference.ValueField);

						p.SetDefaultValues(values);
					}
				}

				var validValues = p.RdlParameter.ValidValues;
				if (validValues != null)
				{
					if ( (validValues.DataSetReference != null) && (!string.IsNullOrEmpty(validValues.DataSetReference.DataSetName)) )
					{
						var dataSet = _getDataSetFn(validValues.DataSetReference.DataSetName);
						var records = _getRecordSet( dataSet);
						var values = ParameterValueHelpers.SaveParameterValues(p, records, dataSet,
							validValues.DataSetReference.LabelField,
							validValues.DataSetReference.ValueField);

						p.SetValidValues(values);
					}
				}

				// Runs for every parameter after both lists are replaced, so the current value is
				// checked against the freshly loaded valid values.
				p.Validate();
			}
		}

		/// <summary>
		/// Internal pass-throughs let extension methods reuse the constructor's lookups.
		/// </summary>
		internal IDataSet GetDataSet(string name )
		{
			return _getDataSetFn(name);
		}
		
		internal IEnumerable<Record> GetRecordSet(IDataSet dataSet)
		{
			return _getRecordSet(dataSet);
		}

	}
}
