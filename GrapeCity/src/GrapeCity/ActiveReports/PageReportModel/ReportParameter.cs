/*
 * Models a report parameter definition, where its default values come from, and the dataset that
 * can supply values. ReportParameter.Validate checks the name. It then puts the parameter under
 * the "Owner" key and a ValueKind under "ValueKind" in the shared validation context. Next it
 * calls DefaultValue.Validate and then ValidValues.Validate, so nested validators can read which
 * parameter and which kind of value they are checking. Both keys stay in the context after
 * Validate returns, with ValueKind left at Valid. DefaultValue checks each of its value
 * expressions and finishes with its DataSetReference, which only checks that a dataset name and a
 * value field are given together.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Holds the report parameter definition for a RDL Design.
	/// </summary>
	[System.Serializable]
	public sealed class ReportParameter : IValidateable, System.ICloneable
	{
		#region Defaults
		/// <summary>
		/// Starting values: the data type is String, query use is Auto, and the name, prompt and
		/// select-all value start as empty values rather than null.
		/// </summary>
		private ReportParameterDataType _dataType = ReportParameterDataType.String;
		private DefaultValue _defaultValue = new DefaultValue();
		private ExpressionInfo _prompt = ExpressionInfo.EmptyString;
		private ValidValues _validValues = new ValidValues();
		private ReportParameterUsedInQuery _usedInQuery = ReportParameterUsedInQuery.Auto;
		private string _name = string.Empty;
		private ExpressionInfo _selectAllValue = ExpressionInfo.EmptyString;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of ReportParameter
		/// </summary>
		public ReportParameter()
		{
		}
		#endregion

		#region Public Properties

		public ReportParameterDataType DataType
		{
			get { return _dataType; }
			set
			{
				// The check runs before the assignment, so the field is written only after
				// ValidateEnum returns.
				ReportValidator.ValidateEnum(value, typeof(ReportParameterDataType));
				_dataType = value;
			}
		}

		public bool Nullable { get; set; }

		public DefaultValue DefaultValue
		{
			get { return _defaultValue; }
			set { _defaultValue = value; }
		}

		public bool AllowBlank { get; set; }

		/// <summary>
		/// Unlike the other boolean flags, which start false, DateOnly starts true.
		/// </summary>
		public bool DateOnly { get; set; } = true;

		public ExpressionInfo Prompt
		{
			get { return _prompt; }
			// A null prompt is stored as ExpressionInfo.EmptyString, so this getter never returns
			// null.
			set { _prompt = value ?? ExpressionInfo.EmptyString; }
		}

		public ValidValues ValidValues
		{
			get { return _validValues; }
			set { _validValues = value; }
		}

		public bool MultiValue { get; set; }

		public ReportParameterUsedInQuery UsedInQuery
		{
			get { return _usedInQuery; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(ReportParameterUsedInQuery));
				_usedInQuery = value;
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				// Null is stored as an empty string, so Validate's IsNullOrEmpty check sees an
				// unset name as empty.
				if (value == null)
					value = "";

				_name = value;
			}
		}

		public bool Hidden { get; set; }

		public bool Multiline { get; set; }

		public string DisplayFormat { get; set; }

		public EnableEmptyArray EnableEmptyArray { get; set; }

		//	<xs:element name="SelectAllValue" type="Expression" minOccurs="0" />
		public ExpressionInfo SelectAllValue
		{
			get { return _selectAllValue; }
			set { _selectAllValue = value; }
		}

		#endregion

		#region Validate methods

		/// <summary>
		/// Validates the internal consistency, schema compliance, and custom
		/// constraints of the report parameter.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of <see cref="ValidationEntry"/> with validation results.
		/// If length of this array is 0 then object is valid.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context is null)
				throw new System.ArgumentNullException(nameof(context));

			var entries = new List<ValidationEntry>();

			// A missing name adds an error but does not stop validation, so problems in the
			// default and valid values are still collected.
			if (string.IsNullOrEmpty(Name))
			{
				var ex = ValidationReportException.MissingRequiredElement("ReportParameter", "Name");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			// Removing any earlier entry first lets Add store a fresh value, whether or not a
			// previous validation run left one behind.
			if (context.ContextualInformation.Contains("Owner"))
				context.ContextualInformation.Remove("Owner");
			context.ContextualInformation.Add("Owner", this);
			if (context.ContextualInformation.Contains("ValueKind"))
				context.ContextualInformation.Remove("ValueKind");
			context.ContextualInformation.Add("ValueKind", ValueKind.Default);

			// DefaultValue is validated while ValueKind is Default, and ValidValues only after it
			// switches to Valid. Swapping the order would validate each under the wrong kind.
			entries.AddRange(DefaultValue.Validate(context));

			if (context.ContextualInformation.Contains("ValueKind"))
				context.ContextualInformation.Remove("ValueKind");
			context.ContextualInformation.Add("ValueKind", ValueKind.Valid);
			entries.AddRange(ValidValues.Validate(context));

			return entries.ToArray();
		}

		public object Clone()
		{
			// Name goes through its setter, so null is normalized again. Prompt and SelectAllValue
			// are assigned as they are, while ValidValues and DefaultValue are produced by their
			// own Clone methods.
			var result = new ReportParameter
			{
				AllowBlank = AllowBlank,
				Hidden = Hidden,
				Multiline = Multiline,
				Name = Name,
				Nullable = Nullable,
				Prompt = Prompt,
				DataType = DataType,
				DateOnly = DateOnly,
				MultiValue = MultiValue,
				UsedInQuery = UsedInQuery,
				SelectAllValue = SelectAllValue,
				DisplayFormat = DisplayFormat,
				EnableEmptyArray = EnableEmptyArray,
				ValidValues = ValidValues.Clone(),
				DefaultValue = DefaultValue.Clone()
			};
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Represents information regarding the default value for a report parameter.
	/// </summary>
	[System.Serializable]
	public sealed class DefaultValue : IValidateable
	{
		/// <summary>
		/// The dataset reference starts as a non-null instance. The values collection is readonly
		/// and has no setter, so only its contents can change.
		/// </summary>
		private DataSetReference _dataSetReference = new DataSetReference();
		private readonly ExpressionInfoCollection _values = new ExpressionInfoCollection();

		#region Constructors

		/// <summary>
		/// Initializes a new instance of DefaultValue
		/// </summary>
		public DefaultValue()
		{
		}
		#endregion

		#region Public Properties

		public DataSetReference DataSetReference
		{
			get { return _dataSetReference; }
			set { _dataSetReference = value; }
		}

		public ExpressionInfoCollection Values
		{
			get { return _values; }
		}
		#endregion

		#region Validate methods

		/// <summary>
		/// Validates the internal consistency, schema compliance, and custom
		/// constraints of the default value.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of <see cref="ValidationEntry"/> with validation results.
		/// If length of this array is 0 then object is valid.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new System.ArgumentNullException(nameof(context));

			var entries = new List<ValidationEntry>();

			// Literal values and a dataset are two separate sources for defaults. Having any value
			// together with a non-empty DataSetName adds exactly one error, however many values
			// there are.
			if (Values.Count > 0)
			{
				if (!string.IsNullOrEmpty(DataSetReference.DataSetName))
				{
					string message = Resources.InvalidDefaultValueExpression;
					entries.Add(new ValidationEntry(Severity.Error, message, new System.InvalidOperationException(message), this));
				}
			}
			// Every value, empty or not, is passed to ValidateParameterValue below. Only non-empty
			// values go through the expression, field and parameter-reference checks.
			foreach (var value in Values)
			{
				if (!value.IsEmptyString)
				{
					ReportComponentValidation.AddExpressionWarning(value, entries, context, "InvalidValueExpression", new object[] { "DefaultValue", "Value", value.Expression }, this);


					if (value.ReferencesFields())
					{
						var message = Resources.DefaultExpressionCannotReferenceField;
						entries.Add(new ValidationEntry(Severity.Error, message, new System.InvalidOperationException(message), this));
					}

					// If the context has no "Parameters" list, every parameter a value references
					// is reported as undefined. For example, an expression that references two
					// parameters gives two errors, and each message shows the whole expression.
					System.Collections.Specialized.StringCollection parameters = context.ContextualInformation["Parameters"] as System.Collections.Specialized.StringCollection;
					foreach (string parameter in value.GetReferencedParameters())
					{
						if (parameters == null || !parameters.Contains(parameter))
						{
							var message = string.Format(Resources.UndefinedParameter, value.Expression);
							entries.Add(new ValidationEntry(Severity.Error, message, new System.InvalidOperationException(message), this));
						}
					}
				}

				// The value is wrapped with an empty label so the shared ParameterValue validation
				// can check it the same way as other parameter values.
				var parameterValue = new ParameterValue();
				parameterValue.Label = ExpressionInfo.EmptyString;
				parameterValue.Value = value;
				entries.AddRange(ParameterValue.ValidateParameterValue(context, parameterValue));
			}

			entries.AddRange(DataSetReference.Validate(context));

			return entries.ToArray();
		}

		public DefaultValue Clone()
		{
			// The nested initializer sets properties on the DataSetReference that the new
			// DefaultValue already created, instead of assigning a new reference object.
			var result = new DefaultValue
			{
				DataSetReference =
				{
					LabelField = DataSetReference.LabelField,
					ValueField = DataSetReference.ValueField,
					DataSetName = DataSetReference.DataSetName
				}
			};
			// The new instance owns its own collection, which is filled from this one's entries,
			// so adding or removing values later does not affect the source.
			result.Values.AddRange(Values);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Represents information regarding the distinct values relevant to a report parameter.
	/// </summary>
	[System.Serializable]
	public sealed class DataSetReference : IValidateable
	{
		private string _dataSetName = string.Empty;
		private string _valueField = string.Empty;
		private string _labelField = string.Empty;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of DataSetReference
		/// </summary>
		public DataSetReference()
		{
		}
		#endregion

		#region Public Properties


		//	<xs:element name="DataSetName" type="TextString" />
		public string DataSetName
		{
			get { return _dataSetName; }
			set
			{
				// Null is stored as an empty string here and in the two setters below, so Validate
				// only ever tests for empty.
				if (value == null)
					value = "";

				_dataSetName = value;
			}
		}

		//	<xs:element name="ValueField" type="TextString" />
		public string ValueField
		{
			get { return _valueField; }
			set
			{
				if (value == null)
					value = "";

				_valueField = value;
			}
		}

		//	<xs:element name="LabelField" type="TextString" minOccurs="0" />
		public string LabelField
		{
			get { return _labelField; }
			set
			{
				if (value == null)
					value = "";

				_labelField = value;
			}
		}
		#endregion

		#region Validate methods

		/// <summary>
		/// Validates the internal consistency, schema compliance, and custom
		/// constraints of the dataset reference.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>An array of <see cref="ValidationEntry"/> with validation results.
		/// If length of this array is 0 then object is valid.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context is null)
				throw new System.ArgumentNullException(nameof(context));

			var entries = new List<ValidationEntry>();
			// With the check below, this makes the rule symmetric. A ValueField without a
			// DataSetName reports a missing DataSetName, and a DataSetName without a ValueField
			// reports a missing ValueField. Both empty or both set gives no entries, and
			// LabelField is never checked.
			if (!string.IsNullOrEmpty(ValueField))
			{
				if (string.IsNullOrEmpty(DataSetName))
				{
					var ex = ValidationReportException.MissingRequiredElement("DataSetReference", "DataSetName");
					entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
				}
			}

			if (!string.IsNullOrEmpty(DataSetName) && string.IsNullOrEmpty(ValueField))
			{
				var ex = ValidationReportException.MissingRequiredElement("DataSetReference", "ValueField");
				entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			return entries.ToArray();
		}
		#endregion
	}
}
