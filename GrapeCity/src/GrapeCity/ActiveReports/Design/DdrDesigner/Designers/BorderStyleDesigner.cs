/*
 * Exposes the five border-style expressions of a report Style, Default and the four sides, as
 * designer properties. Every constructor ends in CreateShadowProperties. That method copies
 * Style.BorderStyle into backing fields and registers one descriptor per value, each with the
 * BorderDrawingStyle expression type, a converter and the expression editor. SetBorderEnum can
 * afterwards swap that expression type on all five descriptors. CompareTo, Equals and GetHashCode
 * work over the five expressions in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class BorderStyleDesigner : ExpandableStyleDesigner, IBorderStyle, IComparable
	{
		private ExpressionInfo _default;
		public ExpressionInfo Default => _default;

		private ExpressionInfo _left;
		public ExpressionInfo Left => _left;

		private ExpressionInfo _right;
		public ExpressionInfo Right => _right;

		private ExpressionInfo _top;
		public ExpressionInfo Top => _top;

		private ExpressionInfo _bottom;
		public ExpressionInfo Bottom => _bottom;

		public System.ComponentModel.PropertyDescriptor DefaultProperty { get; private set; }

		public System.ComponentModel.PropertyDescriptor LeftProperty { get; private set; }

		public System.ComponentModel.PropertyDescriptor RightProperty { get; private set; }

		public System.ComponentModel.PropertyDescriptor TopProperty { get; private set; }

		public System.ComponentModel.PropertyDescriptor BottomProperty { get; private set; }

		/// <summary>
		/// Wraps an existing Style, so its current BorderStyle values become this designer's
		/// values.
		/// </summary>
		public BorderStyleDesigner(Style value) : base(value)
		{
			CreateShadowProperties();
		}

		/// <summary>
		/// Builds on a fresh Style with only Default set; the four sides keep whatever a new Style
		/// gives them.
		/// </summary>
		public BorderStyleDesigner(ExpressionInfo defaultValue) : base(new Style())
		{
			Style.BorderStyle.Default = defaultValue;
			CreateShadowProperties();
		}

		public BorderStyleDesigner(ExpressionInfo defaultBorder, ExpressionInfo leftBorder, ExpressionInfo rightBorder,
			ExpressionInfo topBorder, ExpressionInfo bottomBorder) : base(new Style())
		{
			Style.BorderStyle.Default = defaultBorder;
			Style.BorderStyle.Left = leftBorder;
			Style.BorderStyle.Right = rightBorder;
			Style.BorderStyle.Top = topBorder;
			Style.BorderStyle.Bottom = bottomBorder;
			CreateShadowProperties();
		}

		/// <summary>
		/// Copies the five values out of any IBorderStyle, another designer included, into a fresh
		/// Style through the five-argument constructor.
		/// </summary>
		public BorderStyleDesigner(IBorderStyle borderStyle) : this(borderStyle.Default, borderStyle.Left,
			borderStyle.Right, borderStyle.Top, borderStyle.Bottom)
		{
		}

		/// <summary>
		/// Must run after Style.BorderStyle holds its values: the getters return these fields
		/// rather than reading Style, so later assignments to Style.BorderStyle are not seen by
		/// them.
		/// </summary>
		private void CreateShadowProperties()
		{
			_default = Style.BorderStyle.Default;
			_left = Style.BorderStyle.Left;
			_right = Style.BorderStyle.Right;
			_top = Style.BorderStyle.Top;
			_bottom = Style.BorderStyle.Bottom;

			DefaultProperty = AddProperty<BorderStyleDesigner>(this, s => s.Default,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			// The sides differ from Default only in their converter:
			// NullableEnumExpressionInfoConverter here, EnumExpressionInfoConverter for Default.
			LeftProperty = AddProperty<BorderStyleDesigner>(this, s => s.Left,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableEnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			RightProperty = AddProperty<BorderStyleDesigner>(this, s => s.Right,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableEnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			TopProperty = AddProperty<BorderStyleDesigner>(this, s => s.Top,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableEnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			BottomProperty = AddProperty<BorderStyleDesigner>(this, s => s.Bottom,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableEnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
		}

		/// <summary>
		/// Replaces the ExpressionBaseTypeAttribute on all five descriptors with one naming the
		/// given type. It stores what ChangePropertyAttributes returns back into the descriptor
		/// properties.
		/// </summary>
		internal void SetBorderEnum(Type type)
		{
			DefaultProperty = ChangePropertyAttributes(DefaultProperty as ObservableShadowProperty,
				Attributes.Get<ExpressionBaseTypeAttribute>(type));
			LeftProperty = ChangePropertyAttributes(LeftProperty as ObservableShadowProperty,
				Attributes.Get<ExpressionBaseTypeAttribute>(type));
			RightProperty = ChangePropertyAttributes(RightProperty as ObservableShadowProperty,
				Attributes.Get<ExpressionBaseTypeAttribute>(type));
			TopProperty = ChangePropertyAttributes(TopProperty as ObservableShadowProperty,
				Attributes.Get<ExpressionBaseTypeAttribute>(type));
			BottomProperty = ChangePropertyAttributes(BottomProperty as ObservableShadowProperty,
				Attributes.Get<ExpressionBaseTypeAttribute>(type));
		}

		/// <summary>
		/// Names the Style member this designer edits, matching the Style.BorderStyle values it
		/// reads.
		/// </summary>
		public override string StyleParentPropertyName => "BorderStyle";

		public int CompareTo(object value)
		{
			// Anything that is not an IBorderStyle, null included, compares as -1, so Equals
			// returns false for it.
			if (value is IBorderStyle border)
				return CompareTo(border);

			return -1;
		}

		/// <summary>
		/// Compares Default, Left, Right, Top and Bottom in that order and returns the first
		/// nonzero result. For example, if Default and Left are equal but Right differs, the result
		/// is Right.CompareTo(border.Right), and Top and Bottom are never compared.
		/// </summary>
		public int CompareTo(IBorderStyle border)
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
			// XORs the five hashes, hashing a fixed string expression in place of any null side so
			// that every field still contributes.
			return (Default ?? "\"\"").GetHashCode() ^
				   (Left ?? "\"\"").GetHashCode() ^
				   (Right ?? "\"\"").GetHashCode() ^
				   (Top ?? "\"\"").GetHashCode() ^
				   (Bottom ?? "\"\"").GetHashCode();
		}
	}
}
