using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// An collection of roundings radia.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class DesignRoundingRadius : IComparable
	{
		private ExpressionInfo radiusDefault;
		private ExpressionInfo radiusTopLeft;
		private ExpressionInfo radiusTopRight;
		private ExpressionInfo radiusBottomLeft;
		private ExpressionInfo radiusBottomRight;

		/// <summary>
		/// Constructor for designer.
		/// </summary>
		/// <param name="radiusDefault">Default rounding radius for all corners that don't define there own value.</param>
		public DesignRoundingRadius(ExpressionInfo radiusDefault, ExpressionInfo radiusTopLeft, ExpressionInfo radiusTopRight, ExpressionInfo radiusBottomLeft, ExpressionInfo radiusBottomRight)
		{
			this.radiusDefault = radiusDefault;
			this.radiusTopLeft = radiusTopLeft;
			this.radiusTopRight = radiusTopRight;
			this.radiusBottomLeft = radiusBottomLeft;
			this.radiusBottomRight = radiusBottomRight;
		}

		/// <summary>
		/// Constructor for designer.
		/// </summary>
		/// <param name="radiusDefault">Default rounding radius for all corners that don't define there own value.</param>
		public DesignRoundingRadius(ExpressionInfo radiusDefault)
			: this(radiusDefault, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty))
		{
		}

		/// <summary>
		/// Default rounding radius for all corners that don't define there own value.
		/// </summary>
		public ExpressionInfo Default
		{
			get { return this.radiusDefault; }
			set { this.radiusDefault = value; }
		}

		/// <summary>
		/// Rouding radius for the top left corner.
		/// </summary>
		public ExpressionInfo TopLeft
		{
			get { return this.radiusTopLeft; }
			set { this.radiusTopLeft = value; }
		}

		/// <summary>
		/// Rouding radius for the top right corner.
		/// </summary>
		public ExpressionInfo TopRight
		{
			get { return this.radiusTopRight; }
			set { this.radiusTopRight = value; }
		}

		/// <summary>
		/// Rouding radius for the bottom left corner.
		/// </summary>
		public ExpressionInfo BottomLeft
		{
			get { return this.radiusBottomLeft; }
			set { this.radiusBottomLeft = value; }
		}

		/// <summary>
		/// Rouding radius for the bottom right corner.
		/// </summary>
		public ExpressionInfo BottomRight
		{
			get { return this.radiusBottomRight; }
			set { this.radiusBottomRight = value; }
		}

		/// <summary>
		/// Conversion cast.
		/// </summary>
		/// <param name="designRadius">DesignRoundingRadius instance used designer.</param>
		/// <returns>RoundingRadius instance used in the report.</returns>
		public static implicit operator RoundingRadius(DesignRoundingRadius designRadius)
		{
			// Only non-null parts are copied, so a null part leaves the matching RoundingRadius
			// property at whatever value its constructor sets.
			RoundingRadius radius = new RoundingRadius();
			if (designRadius.Default != null) radius.Default = designRadius.Default;
			if (designRadius.TopLeft != null) radius.TopLeft = designRadius.TopLeft;
			if (designRadius.TopRight != null) radius.TopRight = designRadius.TopRight;
			if (designRadius.BottomLeft != null) radius.BottomLeft = designRadius.BottomLeft;
			if (designRadius.BottomRight != null) radius.BottomRight = designRadius.BottomRight;
			return radius;
		}

		/// <summary>
		/// Compare with another instance.
		/// </summary>
		/// <param name="obj">The instance to compare.</param>
		/// <returns>The integer represents the compared result.</returns>
		public int CompareTo(object obj)
		{
			// Any object that is not a DesignRoundingRadius, null included, sorts before this one
			// and is never equal to it.
			if (!(obj is DesignRoundingRadius))
				return -1;
			else
				return this.CompareTo((DesignRoundingRadius)obj);
		}

		/// <summary>
		/// Check whether this instance equals to another.
		/// </summary>
		/// <param name="obj">Another instance.</param>
		/// <returns>The Boolean value to indicate the result.</returns>
		public override bool Equals(object obj)
		{
			// Equality rests on CompareTo, so an instance whose Default is null is never equal to
			// anything, not even itself, because CompareTo returns -1 for it.
			return this.CompareTo(obj) == 0;
		}

		/// <summary>
		/// Gets the hashcode for this instance.
		/// </summary>
		/// <returns>The hashcode of this instance.</returns>
		public override int GetHashCode()
		{
			// A null part hashes as the expression built from the two-quote string, and the parts
			// are combined with XOR, so swapping two corner values gives the same hash.
			return
				(this.Default == null ? (ExpressionInfo)"\"\"" : this.Default).GetHashCode() ^
				(this.TopLeft == null ? (ExpressionInfo)"\"\"" : this.TopLeft).GetHashCode() ^
				(this.TopRight == null ? (ExpressionInfo)"\"\"" : this.TopRight).GetHashCode() ^
				(this.BottomLeft == null ? (ExpressionInfo)"\"\"" : this.BottomLeft).GetHashCode() ^
				(this.BottomRight == null ? (ExpressionInfo)"\"\"" : this.BottomRight).GetHashCode();
		}

		/// <summary>
		/// Compare with another instance.
		/// </summary>
		/// <param name="other">The instance to compare.</param>
		/// <returns>The integer represents the compared result.</returns>
		public int CompareTo(DesignRoundingRadius other)
		{
			// Parts are compared in the order Default, TopLeft, TopRight, BottomLeft, BottomRight,
			// and the first non-zero result wins. A null part on this side gives -1 at once, and
			// other must not be null.
			int iResult = (this.Default == null ? -1 : this.Default.CompareTo(other.Default));
			if (iResult == 0)
				iResult = (this.TopLeft == null ? -1 : this.TopLeft.CompareTo(other.TopLeft));
			if (iResult == 0)
				iResult = (this.TopRight == null ? -1 : this.TopRight.CompareTo(other.TopRight));
			if (iResult == 0)
				iResult = (this.BottomLeft == null ? -1 : this.BottomLeft.CompareTo(other.BottomLeft));
			if (iResult == 0)
				iResult = (this.BottomRight == null ? -1 : this.BottomRight.CompareTo(other.BottomRight));
			return iResult;
		}
	}
}
