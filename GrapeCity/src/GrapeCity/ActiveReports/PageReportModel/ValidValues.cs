/*
 * Describes where a parameter's valid values come from: either a static list of ParameterValue
 * entries or a dataset reference with label and value fields, plus an ordering.
 * ValidValues.Validate flags an error when both sources are set, then runs each ParameterValue's
 * validation and the dataset reference's. ParameterValue.Validate checks the value expression's
 * references, then calls ValidateParameterValue. That method reads "ValueKind" and "Owner" from
 * the validation context and, for constant values only, checks that the text parses as the owning
 * parameter's data type. Each class offers Clone, which builds a new instance from the current
 * property values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A set of valid values for a parameter.
	/// </summary>
	[Serializable]
	public sealed class ValidValues : IValidateable, ICloneable
	{
		/// <summary>
		/// Starts as a default instance rather than null. Its setter accepts null, and Clone sets
		/// null when the source has none, so every reader checks for null.
		/// </summary>
		private DataSetReference _dataSetReference = new DataSetReference();
		/// <summary>
		/// The list and the ordering are readonly and exposed only through getters, so callers
		/// change them in place and never replace them.
		/// </summary>
		private readonly ParameterValueCollection _parameterValues = new ParameterValueCollection();
		private readonly OrderBy _orderBy = new OrderBy();

		/// <summary>
		/// The dataset referenced.
		/// </summary>
		public DataSetReference DataSetReference
		{
			get { return _dataSetReference; }
			set { _dataSetReference = value; }
		}

		/// <summary>
		/// A ParameterValues element containing static parameter values.
		/// </summary>
		public ParameterValueCollection ParameterValues { get { return _parameterValues; } }

		/// <summary>
		/// OrderBy element.
		/// </summary>
		public OrderBy OrderBy { get { return _orderBy; } }

		/// <summary>
		/// Validates the element.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) { throw new ArgumentNullException(nameof(context)); }

			var validationEntries = new List<ValidationEntry>();

			if (ParameterValues.Count > 0)
			{
				// Static values and a dataset name together are an error. For example, two
				// ParameterValues plus DataSetName "Sales" yield one error entry, while an empty
				// or null name yields none.
				if (!string.IsNullOrEmpty(DataSetReference?.DataSetName))
				{
					string message = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.CannotUseBothParameterValuesAndValidValuesDataSetReference;
					validationEntries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
				}
			}

            foreach (var parameterValue in ParameterValues)
                validationEntries.AddRange(parameterValue.Validate(context));

            if (DataSetReference != null)
				validationEntries.AddRange(DataSetReference.Validate(context));

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public ValidValues Clone()
		{
			// A nested object initializer assigns Condition and Direction on the clone's existing
			// readonly OrderBy, because that property has no setter.
			var clone = new ValidValues
			{
				OrderBy =
				{
					Condition = OrderBy.Condition,
					Direction = OrderBy.Direction
				}
			};

			if (DataSetReference != null)
			{
				// Builds a fresh reference from the three fields instead of sharing the source
				// instance.
				clone.DataSetReference = new DataSetReference
				{
					LabelField = DataSetReference.LabelField,
					DataSetName = DataSetReference.DataSetName,
					ValueField = DataSetReference.ValueField
				};
			}
			else
			{
				//remove default instance
				clone.DataSetReference = null;
			}

			// Adds a Clone of each source value, so later edits to the clone's entries do not
			// touch this instance's entries.
			clone.ParameterValues.AddRange(_parameterValues.Select(x => x.Clone()));

			return clone;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
    }

	/// <summary>
	/// Use the ParameterValue element within ValidValues to specify static parameter values.
	/// </summary>
	[Serializable]
	public sealed class ParameterValue : IValidateable
	{
		private ExpressionInfo _value = ExpressionInfo.EmptyString;
		private ExpressionInfo _label = ExpressionInfo.EmptyString;

		/// <summary>
		/// String expression indicating the value.
		/// </summary>
		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// String expression indicating the label.
		/// </summary>
		public ExpressionInfo Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Expects a non-null context; Validate checks for null before calling it. When the context
		/// has no "ValueKind", the value is treated as ValueKind.Valid.
		/// </summary>
		internal static ValidationEntry[] ValidateParameterValue(ValidationContext context, ParameterValue paramValue)
		{
			var validationEntries = new List<ValidationEntry>();

			var valueKind = ValueKind.Valid;
			object valueKindObj = context.ContextualInformation["ValueKind"];
			if (valueKindObj != null)
			{
				valueKind = (ValueKind)valueKindObj;
			}
			
			ReportParameter reportParameter = context.ContextualInformation["Owner"] as ReportParameter;
			// An empty default value is exempt from the type checks. For example, an Integer
			// parameter whose Default value is the empty string would otherwise fail long.TryParse
			// and be reported.
			bool emptyDefaultExpr = valueKind == ValueKind.Default && paramValue.Value.IsEmptyString;

			// Checks run only when the context names an owning ReportParameter and the value is a
			// constant. Expressions are not evaluated here.
			if (reportParameter != null && paramValue.Value.IsConstant && !emptyDefaultExpr)
			{
				var constVal = paramValue.Value.ToString();
				switch (reportParameter.DataType)
				{
					case ReportParameterDataType.String:
						// Because empty Default values were skipped above, this error fires for
						// other value kinds, and only for single-valued parameters that disallow
						// blanks.
						if (!reportParameter.MultiValue && !reportParameter.AllowBlank && paramValue.Value.IsEmptyString)
						{
							validationEntries.Add(new ValidationEntry(Severity.Error, string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.EmptyValueDisallowedErrorMessage, valueKind, reportParameter.Name, paramValue.Label), paramValue));
						}
						break;
					case ReportParameterDataType.Integer:
						long integerValue;

						// NumberStyles.Integer allows surrounding whitespace and a leading sign,
						// so " -7 " parses. "4.2", "1,000" and any number outside the long range
						// fail.
						if (!long.TryParse(constVal,
							System.Globalization.NumberStyles.Integer,
							System.Globalization.CultureInfo.InvariantCulture,
							out integerValue))
						{
							// Valid-kind values get a message naming only the parameter and type.
							// Other kinds also include the value kind and the entry's label.
							string message = valueKind == ValueKind.Valid
								? string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueForIncorrectDataType, reportParameter.Name, ReportParameterDataType.Integer)
								: string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueIsNotCorrectForParameterOfDataType, valueKind, reportParameter.Name, paramValue.Label, ReportParameterDataType.Integer);
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.Float:
						float floatValue;

						// These styles accept a decimal point, invariant thousands separators and
						// an exponent, so "1,234.5" and "1e3" parse. Currency symbols and
						// parentheses fail.
						if (!float.TryParse(constVal,
							System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowExponent,
							System.Globalization.CultureInfo.InvariantCulture,
							out floatValue))
						{
							string message = valueKind == ValueKind.Valid
								? string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueForIncorrectDataType, reportParameter.Name, ReportParameterDataType.Float)
								: string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueIsNotCorrectForParameterOfDataType, valueKind, reportParameter.Name, paramValue.Label, ReportParameterDataType.Float);
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.DateTime:
						DateTime dateValue;

						// Parsing uses invariant culture formats, so a text written in a
						// culture-specific date order may be rejected or read differently.
						if (!DateTime.TryParse(constVal,
							System.Globalization.CultureInfo.InvariantCulture,
							System.Globalization.DateTimeStyles.None,
							out dateValue))
						{
							string message = valueKind == ValueKind.Valid
								? string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueForIncorrectDataType, reportParameter.Name, ReportParameterDataType.DateTime)
								: string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueIsNotCorrectForParameterOfDataType, valueKind, reportParameter.Name, paramValue.Label, ReportParameterDataType.DateTime);
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.Boolean:
						bool boolValue;

						// bool.TryParse accepts only "true" or "false" in any letter case, with
						// surrounding whitespace. "1" and "yes" fail.
						if (!bool.TryParse(constVal, out boolValue))
						{
							string message = valueKind == ValueKind.Valid
								? string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueForIncorrectDataType, reportParameter.Name, ReportParameterDataType.Boolean)
								: string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ValueIsNotCorrectForParameterOfDataType, valueKind, reportParameter.Name, paramValue.Label, ReportParameterDataType.Boolean);
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
				}
			}

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Validates the element.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) { throw new ArgumentNullException(nameof(context)); }

			var validationEntries = new List<ValidationEntry>();

			// Both expressions are checked for validity first, adding warnings, whatever the value
			// holds.
			ReportComponentValidation.AddExpressionWarning(Label, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "ParameterValue", "Label", Label }, this);
			ReportComponentValidation.AddExpressionWarning(Value, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "ParameterValue", "Value", Value }, this);

			if (!Value.IsEmptyString)
			{
				// A static parameter value cannot depend on dataset fields.
				if (Rdl.Tools.ExpressionInfoExtensions.ReferencesFields(Value))
				{
					string message = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ParameterValueCannotContainDataFieldReference;
					validationEntries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
				}

				// When the context supplies no "Parameters" list, every referenced parameter is
				// reported as undeclared. StringCollection.Contains compares names
				// case-sensitively.
				var parameters = context.ContextualInformation["Parameters"] as StringCollection;

				foreach (string nameRef in Rdl.Tools.ExpressionInfoExtensions.GetReferencedParameters(Value))
				{
					if (parameters == null || !parameters.Contains(nameRef))
					{
						// The message is formatted with the whole Value expression, not the single
						// name. A Value referring to two undeclared parameters yields two entries
						// with the same text.
						string message = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.UnknownParameterNotDeclared, Value);
						validationEntries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
					}
				}
			}

			// Type checks run last, after the reference checks, and their entries are appended.
			validationEntries.AddRange(ValidateParameterValue(context, this));

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public ParameterValue Clone()
		{
			// Assigns Label and Value through their setters. Both are plain assignments with no
			// validation.
			return new ParameterValue
			{
				Label = Label,
				Value = Value
			};
		}
	}

	/// <summary>
	/// Specifies the ordering of options within a set of valid values.
	/// </summary>
	[Serializable]
	public sealed class OrderBy : ICloneable
	{
		private OrderByCondition _condition;
		private OrderByDirection _direction;

		/// <summary>
		/// The order in which the data will be returned.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Argument is enumeration type and validated by ValidateEnum method")]
		public OrderByCondition Condition
		{
			get { return _condition; }
			set
			{
				// Each setter calls ReportValidator.ValidateEnum before storing. Clone assigns
				// through these setters, so copied values are checked again.
				ReportValidator.ValidateEnum(value, typeof(OrderByCondition));
				_condition = value;
			}
		}

		/// <summary>
		/// The direction of ordering.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Argument is enumeration type and validated by ValidateEnum method")]
		public OrderByDirection Direction
		{
			get { return _direction; }
			set
			{
				ReportValidator.ValidateEnum(value, typeof(OrderByDirection));
				_direction = value;
			}
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public OrderBy Clone()
		{
			return new OrderBy
			{
				Condition = Condition,
				Direction = Direction
			};
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
    }
}
