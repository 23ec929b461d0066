using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;
using ValidationContext=GrapeCity.ActiveReports.PageReportModel.ValidationContext;

namespace GrapeCity.ActiveReports.PageReportModel {
	/// <summary>
	/// Represents the rounded radius of a tablix, rectangle, or textbox.
	/// </summary>
	[System.Serializable()]
	public sealed class RoundingRadius : IValidateable {
		/// <summary>
		/// Every corner starts as the empty expression rather than null, so the getters and
		/// GetExpressions never hand back null for an untouched radius.
		/// </summary>
		private ExpressionInfo _default = ExpressionInfo.EmptyString;
		private ExpressionInfo _topLeft = ExpressionInfo.EmptyString;
		private ExpressionInfo _topRight = ExpressionInfo.EmptyString;
		private ExpressionInfo _bottomLeft = ExpressionInfo.EmptyString;
		private ExpressionInfo _bottomRight = ExpressionInfo.EmptyString;

		/// <summary>
		/// RoundingRadius default constructor
		/// </summary>
		public RoundingRadius() {
		}
		/// <summary>
		/// The default rounding radius to use when a corner-specific rounding raidus is not provided.
		/// </summary>
		public ExpressionInfo Default {
			get { return _default; }
			set {
				// Each setter checks the value through ReportValidator.ValidateLength before
				// storing it, so a rejected value leaves the previous radius in place.
				ReportValidator.ValidateLength(value);
				_default = value;
			}
		}
		/// <summary>
		/// Rounding radius for the top left side.
		/// </summary>
		public ExpressionInfo TopLeft {
			get { return _topLeft; }
			set {
				ReportValidator.ValidateLength(value);
				_topLeft = value;
			}
		}
		/// <summary>
		/// Rounding radius for the top right side.
		/// </summary>
		public ExpressionInfo TopRight {
			get { return _topRight; }
			set {
				ReportValidator.ValidateLength(value);
				_topRight = value;
			}
		}
		/// <summary>
		/// Rounding radius for the bottom left side.
		/// </summary>
		public ExpressionInfo BottomLeft {
			get { return _bottomLeft; }
			set {
				ReportValidator.ValidateLength(value);
				_bottomLeft = value;
			}
		}
		/// <summary>
		/// Rounding radius for the bottom right side.
		/// </summary>
		public ExpressionInfo BottomRight {
			get { return _bottomRight; }
			set {
				ReportValidator.ValidateLength(value);
				_bottomRight = value;
			}
		}

		/// <summary>
		/// Returns a new list on every call, in the fixed order Default, TopLeft, TopRight,
		/// BottomLeft, BottomRight; changing the list does not change the radius.
		/// </summary>
		internal IList<ExpressionInfo> GetExpressions () {
			return new List<ExpressionInfo>() { Default, TopLeft, TopRight, BottomLeft, BottomRight };
		}

		#region IValidateable Members

		/// <summary>
		/// Checks each of the five expressions on its own and returns one warning per invalid
		/// expression, so an empty result means all five passed.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context) {
			if(context == null) {
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> entries = new List<ValidationEntry>();
			// The argument array supplies the element name, the property name and the current
			// expression to the InvalidUnnamedElementExpression message.
			ReportComponentValidation.AddExpressionWarning(this.Default, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "Default", this.Default }, this);
			ReportComponentValidation.AddExpressionWarning(this.TopLeft, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "TopLeft", this.TopLeft }, this);
			ReportComponentValidation.AddExpressionWarning(this.TopRight, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "TopRight", this.TopRight }, this);
			ReportComponentValidation.AddExpressionWarning(this.BottomLeft, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "BottomLeft", this.BottomLeft }, this);
			ReportComponentValidation.AddExpressionWarning(this.BottomRight, entries, context, "InvalidUnnamedElementExpression", new object[] { "RoundingRadius", "BottomRight", this.BottomRight }, this);
			return entries.ToArray();
		}
		#endregion
	}
}
