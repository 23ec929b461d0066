/*
 * Exposes the five border-width expressions of a report Style as designer properties. Each
 * constructor fills Style.BorderWidth and then calls CreateShadowProperties. That method copies
 * the values into backing fields and registers one length-typed descriptor per side, all with a
 * default unit of points. It keeps no references to the descriptors it registers. Comparison,
 * equality and hashing go through the five expressions in a fixed order.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class BorderWidthDesigner : ExpandableStyleDesigner, IBorderWidth, IComparable
	{
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _default;
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Default
		{
			get { return _default; }
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _left;
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Left
		{
			get { return _left; }
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _right;
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Right
		{
			get { return _right; }
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _top;
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Top
		{
			get { return _top; }
		}

		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _bottom;
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Bottom
		{
			get { return _bottom; }
		}

		/// <summary>
		/// Wraps an existing Style and takes its current BorderWidth values.
		/// </summary>
		public BorderWidthDesigner(Style value) : base(value)
		{
			CreateShadowProperties();
		}

		/// <summary>
		/// Starts from a new Style and sets only Default.
		/// </summary>
		public BorderWidthDesigner(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo defaultValue)
			: base(new Style())
		{
			Style.BorderWidth.Default = defaultValue;
			CreateShadowProperties();
		}

		public BorderWidthDesigner(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo defaultBorder,
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo leftBorder,
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo rightBorder,
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo topBorder,
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo bottomBorder)
			: base(new Style())
		{
			Style.BorderWidth.Default = defaultBorder;
			Style.BorderWidth.Left = leftBorder;
			Style.BorderWidth.Right = rightBorder;
			Style.BorderWidth.Top = topBorder;
			Style.BorderWidth.Bottom = bottomBorder;
			CreateShadowProperties();
		}

		/// <summary>
		/// Copies the values of any IBorderWidth, such as another designer, into a fresh Style.
		/// </summary>
		public BorderWidthDesigner(IBorderWidth borderWidth)
			: this(borderWidth.Default, borderWidth.Left, borderWidth.Right, borderWidth.Top, borderWidth.Bottom)
		{
		}

		/// <summary>
		/// The getters return the fields set here, so this must run after Style.BorderWidth holds
		/// its final values.
		/// </summary>
		private void CreateShadowProperties()
		{
			_default = Style.BorderWidth.Default;
			_left = Style.BorderWidth.Left;
			_right = Style.BorderWidth.Right;
			_top = Style.BorderWidth.Top;
			_bottom = Style.BorderWidth.Bottom;

			var converterType = typeof(BaseStyleConverter<LengthExpressionInfoConverter>);
			// A single DefaultLengthUnitAttribute with "pt" is built once and shared by all five
			// descriptors.
			var defaultUnitAttribute = Attributes.Get<string, DefaultLengthUnitAttribute>("pt");
			AddProperty<BorderWidthDesigner>(this, s => s.Default,
				Attributes.Get<TypeConverterAttribute>(converterType),
				defaultUnitAttribute,
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));

			// converterType is reassigned so the four sides use the nullable length converter,
			// while Default keeps the non-nullable one.
			converterType = typeof(BaseStyleConverter<NullableLengthExpressionInfoConverter>);
			AddProperty<BorderWidthDesigner>(this, s => s.Left,
				Attributes.Get<TypeConverterAttribute>(converterType),
				defaultUnitAttribute,
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			AddProperty<BorderWidthDesigner>(this, s => s.Right,
				Attributes.Get<TypeConverterAttribute>(converterType),
				defaultUnitAttribute,
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			AddProperty<BorderWidthDesigner>(this, s => s.Top,
				Attributes.Get<TypeConverterAttribute>(converterType),
				defaultUnitAttribute,
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			AddProperty<BorderWidthDesigner>(this, s => s.Bottom,
				Attributes.Get<TypeConverterAttribute>(converterType),
				defaultUnitAttribute,
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
		}

		/// <summary>
		/// Names the Style member being edited, matching Style.BorderWidth.
		/// </summary>
		public override string StyleParentPropertyName => "BorderWidth";

		public int CompareTo(object value)
		{
			// Values that are not IBorderWidth, null included, return -1, which Equals reads as
			// unequal.
			if (value is IBorderWidth border)
				return CompareTo(border);

			return -1;
		}

		/// <summary>
		/// Returns the first nonzero comparison in the order Default, Left, Right, Top, Bottom. If
		/// only Bottom differs, the four earlier comparisons all return 0 and the Bottom result is
		/// returned.
		/// </summary>
		public int CompareTo(IBorderWidth border)
		{
			int rvalue = Default == null ? -1 : Default.CompareTo(border.Default);
			if (rvalue == 0)
				rvalue = Left == null ? -1 : Left.CompareTo(border.Left);

			if (rvalue == 0)
				rvalue = Right == null ? -1 : Right.CompareTo(border.Right);

			if (rvalue == 0)
				rvalue = Top == null ? -1 : Top.CompareTo(border.Top);

			if (rvalue == 0)
				rvalue = Bottom == null ? -1 : Bottom.CompareTo(border.Bottom);

			return rvalue;
		}

		public override bool Equals(object value)
		{
			return CompareTo(value) == 0;
		}

		public override int GetHashCode()
		{
			// Combines the five hashes by XOR, hashing a fixed string expression for any null
			// side.
			return (Default ?? "\"\"").GetHashCode() ^
				   (Left ?? "\"\"").GetHashCode() ^
				   (Right ?? "\"\"").GetHashCode() ^
				   (Top ?? "\"\"").GetHashCode() ^
				   (Bottom ?? "\"\"").GetHashCode();
		}
	}
}
