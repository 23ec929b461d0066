using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using ArgumentException = System.ArgumentException;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// An RDL report parameter's valid values.
	/// </summary>
	[Serializable]
	public sealed class ValidValues : IValidateable, ICloneable
	{
		/// <summary>
		/// Gets or sets a <see cref="GrapeCity.ActiveReports.PageReportModel.DataSetReference"/> structure
		/// containing a name of the report's dataset whose will be used as a parameter's valid values' source.
		/// </summary>
		/// <remarks>
		/// This property should be either <see langword="null"/>, or a valid <see cref="GrapeCity.ActiveReports.PageReportModel.DataSetReference"/>
		/// object.
		/// </remarks>
		public DataSetReference DataSetReference
		{
			get
			{
				return this._dataSetReference;
			}
			set
			{
				this._dataSetReference = value;
			}
		}

		/// <summary>
		/// Gets a mutable collection of static valid values.
		/// </summary>
		/// <remarks>
		/// This property may return an empty collection, but never returns <see langword="null"/>.
		/// </remarks>
		public ParameterValueCollection ParameterValues
		{
			get
			{
				return this._parameterValues;
			}
		}

		/// <summary>
		/// Indicates whether and how the parameter's valid values are sorted.
		/// </summary>
		public OrderBy OrderBy
		{
			get
			{
				return this._orderBy;
			}
		}

		/// <summary>
		/// Collects every problem instead of stopping at the first one, so one call reports all
		/// errors for this element and its children.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var validationEntries = new List<ValidationEntry>();

			// A static value list and a dataset source exclude each other; having both is an
			// error, but the check only runs when there is at least one static value.
			if (this.ParameterValues.Count > 0)
			{
				// A DataSetReference with no dataset name counts as unset, so the default empty
				// reference created in the field initializer never triggers this error.
				if (!string.IsNullOrEmpty(this.DataSetReference?.DataSetName))
				{
					string msg = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ehm;
					validationEntries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}
			}

			foreach (var parameterValue in this.ParameterValues)
				validationEntries.AddRange(parameterValue.Validate(context));

			if (this.DataSetReference != null)
				validationEntries.AddRange(this.DataSetReference.Validate(context));

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Creates new <see cref="GrapeCity.ActiveReports.PageReportModel.ValidValues"/> instance that is an exact copy
		/// of this instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="GrapeCity.ActiveReports.PageReportModel.ValidValues"/> instance
		/// that is this instance's exact copy.
		/// </returns>
		public ValidValues Clone()
		{
			// OrderBy has no setter, so the copy's existing OrderBy is filled in place with this
			// object's condition and direction.
			var result = new ValidValues
			{
				OrderBy = 
				{
					Condition = this.OrderBy.Condition,
					Direction = this.OrderBy.Direction
				}
			};

			if (this.DataSetReference != null)
			{
				// A new DataSetReference is built so that the clone and the source never share one
				// mutable reference object.
				result.DataSetReference = new DataSetReference
				{
					LabelField = this.DataSetReference.LabelField,
					DataSetName = this.DataSetReference.DataSetName,
					ValueField = this.DataSetReference.ValueField
				};
			}
			else
			{
				result.DataSetReference = null;
			}

			// Each value is copied through ParameterValue.Clone, so the two collections hold
			// separate items.
			result.ParameterValues.AddRange(_parameterValues.Select(x => x.Clone()));

			return result;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Starts as an empty reference rather than null, so a new instance has a dataset reference
		/// that Validate also checks.
		/// </summary>
		private DataSetReference _dataSetReference = new DataSetReference();

		private readonly ParameterValueCollection _parameterValues = new ParameterValueCollection();

		private readonly OrderBy _orderBy = new OrderBy();
	}

	/// <summary>
	/// One of the RDL report parameter's valid values.
	/// </summary>
	[Serializable]
	public sealed class ParameterValue : IValidateable
	{
		/// <summary>
		/// Indicates the value for the parameter.
		/// </summary>
		public ExpressionInfo Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		/// <summary>
		/// The display string for the given value.
		/// </summary>
		public ExpressionInfo Label
		{
			get
			{
				return this._label;
			}
			set
			{
				this._label = value;
			}
		}

		/// <summary>
		/// Parses constant values against the owning parameter's data type; context entries
		/// "ValueKind" and "Owner" decide whether the check runs and which message is used.
		/// </summary>
		internal static ValidationEntry[] ValidateParameterValue(ValidationContext context, ParameterValue paramValue)
		{
			var validationEntries = new List<ValidationEntry>();

			// With no "ValueKind" in the context, the value is treated as a valid value, not a
			// default value.
			var valueKind = ValueKind.Valid;
			var valueKindObject = context.ContextualInformation["ValueKind"];
			if (valueKindObject != null)
				valueKind = (ValueKind)valueKindObject;

			// Only runs when the owner is a ReportParameter; with any other owner no type check is
			// made and the result is empty.
			if ((context.ContextualInformation["Owner"] is ReportParameter param)
				// For now we validate only constant parameter values:
				&& (paramValue.Value.IsConstant)
				// if this is a default value parameter and the value string is empty, 
				// we allow this: 
				&& !(valueKind == ValueKind.Default && paramValue.Value.IsEmptyString))
			{
				string strValue = paramValue.Value.ToString();
				switch (param.DataType)
				{
					case ReportParameterDataType.String:
						// empty strings are only allowed for blank enabled strings 
						// and by the interactivity of multi value parameters
						if (!param.MultiValue && !param.AllowBlank && paramValue.Value.IsEmptyString)
						{
							validationEntries.Add(new ValidationEntry(Severity.Error,
								string.Format(
									GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ecx,
									valueKind, param.Name, paramValue.Label), paramValue));
						}
						break;
					case ReportParameterDataType.Integer:
						// Integer, float and date values are parsed with the invariant culture, so
						// "1,5" fails as a float while "1,500" passes because thousands separators
						// are allowed.
						if (!long.TryParse(strValue, System.Globalization.NumberStyles.Integer,
							System.Globalization.CultureInfo.InvariantCulture, out var l))
						{
							// Default values get a message that also names the value kind and
							// label; valid values get the shorter message with only the parameter
							// name and type.
							var message =
								valueKind == ValueKind.Default ?
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eip,
									valueKind, param.Name, paramValue.Label, "Integer") :
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ecr, param.Name, "Integer");
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.Float:
						if (!float.TryParse(strValue, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
							System.Globalization.CultureInfo.InvariantCulture, out var f))
						{
							var message =
								valueKind == ValueKind.Default ?
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eip,
									valueKind, param.Name, paramValue.Label, "Float") :
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ecr, param.Name, "Float");
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.DateTime:
						if (!DateTime.TryParse(strValue, System.Globalization.CultureInfo.InvariantCulture,
							System.Globalization.DateTimeStyles.None, out var dt))
						{
							var message =
								valueKind == ValueKind.Default ?
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eip,
									valueKind, param.Name, paramValue.Label, "DateTime") :
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ecr, param.Name, "DateTime");
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
					case ReportParameterDataType.Boolean:
						// bool.TryParse accepts only "True" or "False" in any letter case, with
						// optional white space; "1" or "yes" is an error.
						if (!bool.TryParse(strValue, out var b))
						{
							var message =
								valueKind == ValueKind.Default ?
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eip,
									valueKind, param.Name, paramValue.Label, "Boolean") :
								string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ecr, param.Name, "Boolean");
							validationEntries.Add(new ValidationEntry(Severity.Error, message, paramValue));
						}
						break;
				}
			}
			return validationEntries.ToArray();
		}
		/// <summary>
		/// Checks the label and value expressions, then dataset field use and parameter references,
		/// then the type-specific parse check.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var validationEntries = new List<ValidationEntry>();
			ExpressionValidator.ValidateExpression(this.Label, validationEntries, context,
				"InvalidUnnamedElementExpression",
				new object[] { "ParameterValue", "Label", this.Label }, this);
			ExpressionValidator.ValidateExpression(this.Value, validationEntries, context,
				"InvalidUnnamedElementExpression",
				new object[] { "ParameterValue", "Value", this.Value }, this);

			// An empty value skips the field and parameter reference checks but still reaches the
			// data type check below.
			if (!(this.Value.IsEmptyString))
			{
				// Static values cannot refer to dataset fields.
				if (this.Value.ReferencesFields())
				{
					var msg = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eho;
					validationEntries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}

				var parameters = context.ContextualInformation["Parameters"] as System.Collections.Specialized.StringCollection;
				foreach (var param in this.Value.GetReferencedParameters())
				{
					// When the context has no "Parameters" list, every referenced parameter is
					// reported as unknown.
					if (parameters is null || !parameters.Contains(param))
					{
						string msg = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ehn, this.Value);
						validationEntries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					}
				}
			}
			validationEntries.AddRange(ParameterValue.ValidateParameterValue(context, this));

			return validationEntries.ToArray();
		}

		/// <summary>
		/// Creates new <see cref="GrapeCity.ActiveReports.PageReportModel.ParameterValue"/> instance that is an exact copy
		/// of this instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="GrapeCity.ActiveReports.PageReportModel.ParameterValue"/> instance
		/// that is this instance's exact copy.
		/// </returns>
		public ParameterValue Clone()
		{
			// Label and Value are assigned directly, so the copy holds the same ExpressionInfo
			// instances as the source.
			return new ParameterValue
			{
				Label = this.Label,
				Value = this.Value,
			};
		}

		private ExpressionInfo _value = ExpressionInfo.EmptyString;

		private ExpressionInfo _label = ExpressionInfo.EmptyString;
	}

	/// <summary>
	/// An RDL report parameter's valid values' ordering information.
	/// </summary>
	[Serializable]
	public sealed class OrderBy : ICloneable
	{
		private OrderByCondition _condition;

		private OrderByDirection _direction;

		/// <summary>
		/// Gets or sets an <see cref="GrapeCity.ActiveReports.PageReportModel.OrderByCondition"/> that
		/// determines how the valid values are sorted.
		/// </summary>
		public OrderByCondition Condition
		{
			get
			{
				return this._condition;
			}
			set
			{
				// The setter checks the value against the enum, so values outside the enum are
				// rejected when assigned.
				ValidationUtils.ValidateEnum(value, typeof(OrderByCondition));
				this._condition = value;
			}
		}

		/// <summary>
		/// Gets or sets an <see cref="GrapeCity.ActiveReports.PageReportModel.OrderByDirection"/> that
		/// determines how the valid values are ordered: either in ascending order or descending order.
		/// </summary>
		public OrderByDirection Direction
		{
			get
			{
				return this._direction;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(OrderByDirection));
				this._direction = value;
			}
		}

		/// <summary>
		/// Creates new <see cref="GrapeCity.ActiveReports.PageReportModel.OrderBy"/> instance that is an exact copy
		/// of this instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="GrapeCity.ActiveReports.PageReportModel.OrderBy"/> instance
		/// that is this instance's exact copy.
		/// </returns>
		public OrderBy Clone()
		{
			return new OrderBy
			{
				Condition = Condition,
				Direction = this.Direction,
			};
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
