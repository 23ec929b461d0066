using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// An interactive filter definition used in an element for selective filtering of the data displayed.
	/// </summary>
	[Serializable]
	public sealed class InteractiveFilter : IValidateable
	{
		private FilterControls _controls;
		private ExpressionInfo _expression = ExpressionInfo.EmptyString;
		private string _displayName = "";

		/// <summary>
		/// Creates a new InteractiveFilter
		/// </summary>
		public InteractiveFilter()
		{
		}

		/// <summary>
		/// The expression with which to filter a column of data.
		/// </summary>
		public ExpressionInfo Expression
		{
			get => _expression;
			set => _expression = value ?? ExpressionInfo.EmptyString;
		}

		/// <summary>
		/// The filter control name.
		/// </summary>
		public string DisplayName
		{
			get => _displayName;
			set => _displayName = value ?? "";
		}

		/// <summary>
		/// User interface to display
		/// </summary>
		/// <value>Value for the user interface controls.</value>
		public FilterControls Controls
		{
			get => _controls;
			set
			{
				global::GrapeCity.ActiveReports.Core.Rdl.Serialization.ReportValidator.ValidateEnum(value, typeof(FilterControls));
				_controls = value;
			}
		}

		/// <summary>
		/// Validates this interactivefilter.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>A collection of validationentry returned from the validation check.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var results = new List<ValidationEntry>();
			// If _expression is null the required-expression error is added, but the IsValid call
			// on the next line will still throw. The Expression setter turns null into
			// EmptyString, so this case cannot come through it.
			if (_expression == null || String.IsNullOrEmpty(_expression.Expression))
				results.Add(new ValidationEntry(Severity.Error, "InteractiveFilter.Expression is required", this));

			if (!_expression.IsValid())
				results.Add(new ValidationEntry(Severity.Error, $"InteractiveFilter.Expression is invalid", this));

			// This check is still needed even though the Controls setter validates, because
			// _controls starts at the enum default and is never passed through that check.
			if (!Enum.IsDefined(typeof(FilterControls), _controls))
			{
				results.Add(new ValidationEntry(Severity.Error, $"InteractiveFilter.FilterControls has an invalid value", this));
			}

			return results.ToArray();
		}

		/// <summary>
		/// Determines whether this and another specified Object have the same value. 
		/// </summary>
		/// <param name="obj">Another Object to compare to.</param>
		/// <returns>True if the the two Objects have the same value, false otherwise.</returns>
		public override bool Equals(Object obj)
		{
			if (obj is InteractiveFilter other)
			{
				if (Expression.Equals(other.Expression))
				{
					if (DisplayName == other.DisplayName)
					{
						return Controls == other.Controls;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the hash code for this interactive filter.
		/// </summary>
		/// <returns>An integer that is a hash code for this object.</returns>
		public override Int32 GetHashCode()
		{
			// XOR gives the same hash when field values are swapped, so it only guarantees that
			// equal filters hash alike.
			return Expression.GetHashCode() ^ DisplayName.GetHashCode() ^ Controls.GetHashCode();
		}
	}
}
