/*
 * Exposes the grouped parts of a report Style (background image, padding, font and border color)
 * as expandable designer objects. Their members are registered as property descriptors with type
 * converters and editors. Each concrete designer either wraps an existing Style or builds a new
 * Style from loose values. It copies the relevant members into private fields, then registers
 * descriptors over its own properties. The shared base maps an item's property to a style property
 * name through a parent name and a name transform, which subclasses override. Equals and
 * GetHashCode work on the copied member values rather than on the Style reference.
 */
using System;
using SL=System.Linq.Expressions;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using ExpressionBaseTypeAttribute = GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Holds the Style shared by all expandable designers and supplies the default name mapping
	/// that subclasses override.
	/// </summary>
	internal abstract class ExpandableStyleDesigner : ItemDesignerBase, IMappedStyleDesigner
	{
		/// <summary>
		/// Set once in the constructor and never null, since null is rejected there. Derived
		/// constructor bodies run after this assignment, so they can read Style.
		/// </summary>
		protected readonly PageReportModel.Style Style;
		protected ExpandableStyleDesigner(GrapeCity.ActiveReports.PageReportModel.Style style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			Style = style;
			// StyleName and ParentStyle are registered but marked Browsable(false), which keeps
			// them out of a property grid.
			AddProperty(style, s => s.StyleName, Attributes.Get<bool, BrowsableAttribute>(false));
			AddProperty(style, s => s.ParentStyle, Attributes.Get<bool, BrowsableAttribute>(false));
		}

		/// <summary>
		/// Name of the containing style property for mapped members. It is null by default, meaning
		/// no parent, while BackgroundImageDesigner and BorderColorDesigner return their group
		/// name.
		/// </summary>
		public virtual string StyleParentPropertyName
		{
			get { return null; }
		}

		/// <summary>
		/// Maps a member name to its style property name. It is identity by default, so
		/// FontDesigner's FontSize maps to FontSize, while PaddingDesigner adds a prefix.
		/// </summary>
		public virtual string StylePropertyName(string defaultStyleName)
		{
			return defaultStyleName;
		}

		/// <summary>
		/// itemProp is ignored; the result depends only on the designer type.
		/// </summary>
		public string GetParentPropertyName(PropertyDescriptor itemProp)
		{
			return StyleParentPropertyName;
		}
		/// <summary>
		/// Uses only itemProp.Name. For example, a descriptor named Left yields PaddingLeft on a
		/// PaddingDesigner and Left on a BorderColorDesigner.
		/// </summary>
		public string GetPropertyName(PropertyDescriptor itemProp)
		{
			return StylePropertyName(itemProp.Name);
		}
	}
	/// <summary>
	/// Presents Style.BackgroundImage as four editable members: source, value, MIME type and repeat
	/// mode.
	/// </summary>
	internal sealed class BackgroundImageDesigner : ExpandableStyleDesigner, IBackgroundImage
	{
		/// <summary>
		/// Copies of the BackgroundImage members taken by CreateShadowProperties. Reassigning a
		/// member on Style afterwards does not change these fields.
		/// </summary>
		private ImageSource _source;
		private ExpressionInfo _value;
		private ExpressionInfo _mimeType;
		private ExpressionInfo _backgroundRepeat;
		public ImageSource Source
		{
			get { return _source; }
		}
		public ExpressionInfo Value
		{
			get { return _value; }
		}
		public ExpressionInfo MIMEType
		{
			get { return _mimeType; }
		}
		public ExpressionInfo BackgroundRepeat
		{
			get { return _backgroundRepeat; }
		}
		/// <summary>
		/// Only the Source descriptor is kept for callers; the other three descriptors are
		/// registered but not stored.
		/// </summary>
		public PropertyDescriptor SourceProperty { get; private set; }
		public BackgroundImageDesigner(GrapeCity.ActiveReports.PageReportModel.Style style) : base(style)
		{
			CreateShadowProperties();
		}
		/// <summary>
		/// Builds a fresh Style, so only Value comes from the caller and the other members keep
		/// whatever a new Style gives them.
		/// </summary>
		public BackgroundImageDesigner(ExpressionInfo value) : base(new PageReportModel.Style())
		{
			Style.BackgroundImage.Value = value;
			CreateShadowProperties();
		}
		public BackgroundImageDesigner(PageReportModel.ImageSource source, ExpressionInfo value, ExpressionInfo mimeType, ExpressionInfo backgroundRepeat) : base(new PageReportModel.Style())
		{
			Style.BackgroundImage.Source = source;
			Style.BackgroundImage.Value = value;
			Style.BackgroundImage.MIMEType = mimeType;
			Style.BackgroundImage.BackgroundRepeat = backgroundRepeat;
			CreateShadowProperties();
		}
		/// <summary>
		/// Must run after Style.BackgroundImage is filled, because it first copies the members and
		/// then registers descriptors over this designer's own properties, which return those
		/// copies. Each constructor calls it last for that reason.
		/// </summary>
		private void CreateShadowProperties()
		{
			_source = Style.BackgroundImage.Source;
			_value = Style.BackgroundImage.Value;
			_mimeType = Style.BackgroundImage.MIMEType;
			_backgroundRepeat = Style.BackgroundImage.BackgroundRepeat;

			SourceProperty = AddProperty(this, s => s.Source,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(ImageSource)),
				Attributes.Get<TypeConverterAttribute>(typeof(ImageSourceStyleConverter<NullableEnumConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			// Value also carries an image visualizer attribute listing the designer and report
			// item types given here, and uses the background image value editor.
			AddProperty(this, s => s.Value,
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<BackgroundImageSourceConverter>)),
				Attributes.Get<Type[], ImageVisualizerAttribute>(new Type[] { typeof(StyleTypedDesigner), typeof(GrapeCity.ActiveReports.PageReportModel.TextBox), typeof(GrapeCity.ActiveReports.PageReportModel.CheckBox),
				typeof(GrapeCity.ActiveReports.PageReportModel.Shape), typeof(GrapeCity.ActiveReports.PageReportModel.Container) }),
				Attributes.Get<EditorAttribute>(typeof(BackgroundImageValueEditor)));
			AddProperty(this, s => s.MIMEType,
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<MimeTypeExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			AddProperty(this, s => s.BackgroundRepeat,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Tools.Enums.BackgroundRepeat)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
		}
		public override string StyleParentPropertyName
		{
			get { return "BackgroundImage"; }
		}
		/// <summary>
		/// XOR of the member hashes. A null expression is replaced by a string of two quote
		/// characters, so a missing member still adds a fixed hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Source.GetHashCode()
				^ (Value ?? "\"\"").GetHashCode()
				^ (MIMEType ?? "\"\"").GetHashCode()
				^ (BackgroundRepeat ?? "\"\"").GetHashCode();
		}
		/// <summary>
		/// Accepts any IBackgroundImage, not only this class. object.Equals lets a null member
		/// match a null member.
		/// </summary>
		public override bool Equals(object obj)
		{
			var val = obj as IBackgroundImage;
			if (null == val)
				return false;
			return Source.Equals(val.Source)
				&& object.Equals(Value, val.Value)
				&& object.Equals(MIMEType, val.MIMEType)
				&& object.Equals(BackgroundRepeat, val.BackgroundRepeat);
		}
	}
	/// <summary>
	/// Presents the four padding lengths of a Style as members with length converters and pt as
	/// their default length unit.
	/// </summary>
	internal sealed class PaddingDesigner : ExpandableStyleDesigner, IPadding
	{
		/// <summary>
		/// Copied from Style in the constructor and readonly afterwards.
		/// </summary>
		private readonly ExpressionInfo _left;
		private readonly ExpressionInfo _right;
		private readonly ExpressionInfo _top;
		private readonly ExpressionInfo _bottom;
		public readonly PropertyDescriptor LeftProperty;
		public readonly PropertyDescriptor RightProperty;
		public readonly PropertyDescriptor TopProperty;
		public readonly PropertyDescriptor BottomProperty;
		public ExpressionInfo Left
		{
			get { return _left; }
		}
		public ExpressionInfo Right
		{
			get { return _right; }
		}
		public ExpressionInfo Top
		{
			get { return _top; }
		}
		public ExpressionInfo Bottom
		{
			get { return _bottom; }
		}
		public PaddingDesigner(GrapeCity.ActiveReports.PageReportModel.Style style) : base(style)
		{
			_left = Style.PaddingLeft;
			_right = Style.PaddingRight;
			_top = Style.PaddingTop;
			_bottom = Style.PaddingBottom;
			// Descriptors are registered in the order Bottom, Left, Right, Top, and each is stored
			// in its readonly field.
			BottomProperty = AddProperty(this, s => s.Bottom, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
				Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			LeftProperty = AddProperty(this, s => s.Left, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
				Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			RightProperty = AddProperty(this, s => s.Right, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
				Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			TopProperty = AddProperty(this, s => s.Top, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
				Attributes.Get<string, DefaultLengthUnitAttribute>("pt"), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
		}
		/// <summary>
		/// Wraps the four values in a new Style and delegates to the Style constructor.
		/// </summary>
		public PaddingDesigner(ExpressionInfo left, ExpressionInfo right, ExpressionInfo top, ExpressionInfo bottom)
			: this(new PageReportModel.Style() { PaddingLeft = left, PaddingRight = right, PaddingTop = top, PaddingBottom = bottom })
		{
		}
		/// <summary>
		/// Left becomes PaddingLeft and Top becomes PaddingTop, matching the Style members read in
		/// the constructor.
		/// </summary>
		public override string StylePropertyName(string defaultStyleName)
		{
			return "Padding" + defaultStyleName;
		}
		/// <summary>
		/// XOR ignores which member holds a value: Left=a, Right=b hashes the same as Left=b,
		/// Right=a, although Equals tells them apart.
		/// </summary>
		public override int GetHashCode()
		{
			return (Left ?? "\"\"").GetHashCode()
				^ (Right ?? "\"\"").GetHashCode()
				^ (Top ?? "\"\"").GetHashCode()
				^ (Bottom ?? "\"\"").GetHashCode();
		}
		/// <summary>
		/// Any IPadding implementation can compare equal when all four members match by
		/// object.Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			var val = obj as IPadding;
			if (null == val)
				return false;
			return object.Equals(Left, val.Left)
				&& object.Equals(Right, val.Right)
				&& object.Equals(Top, val.Top)
				&& object.Equals(Bottom, val.Bottom);
		}
	}
	/// <summary>
	/// Presents the font members of a Style (style, family, size, weight) and can merge with
	/// another font into a MergedFont.
	/// </summary>
	internal sealed class FontDesigner : ExpandableStyleDesigner, IFont, IMergeable
	{
		private readonly ExpressionInfo _style;
		private readonly ExpressionInfo _family;
		private readonly ExpressionInfo _size;
		private readonly ExpressionInfo _weight;
		public readonly PropertyDescriptor FontStyleProperty;
		public readonly PropertyDescriptor FontFamilyProperty;
		public readonly PropertyDescriptor FontSizeProperty;
		public readonly PropertyDescriptor FontWeightProperty;
		public ExpressionInfo FontStyle
		{
			get { return _style; }
		}
		public ExpressionInfo FontFamily
		{
			get { return _family; }
		}
		public ExpressionInfo FontSize
		{
			get { return _size; }
		}
		public ExpressionInfo FontWeight
		{
			get { return _weight; }
		}
		public FontDesigner(GrapeCity.ActiveReports.PageReportModel.Style style)
			: base(style)
		{
			// Copies are taken before the descriptors are registered, since the descriptors select
			// this designer's properties, which return these fields.
			_style = Style.FontStyle;
			_family = Style.FontFamily;
			_size = Style.FontSize;
			_weight = Style.FontWeight;
			// FontStyle and FontWeight declare an enum base type for expressions; FontFamily and
			// FontSize rely only on their converters.
			FontStyleProperty = AddProperty(this, s => s.FontStyle,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Tools.Enums.FontStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<FontStyleExpressionInfoConverter>)), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			FontFamilyProperty = AddProperty(this, s => s.FontFamily,
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<FontFamilyExpressionInfoConverter>)), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			FontSizeProperty = AddProperty(this, s => s.FontSize,
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<FontSizeExpressionInfoConverter>)), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
			FontWeightProperty = AddProperty(this, s => s.FontWeight,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Tools.Enums.FontWeight)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<FontWeightExpressionInfoConverter>)), Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
		}
		/// <summary>
		/// Wraps the four values in a new Style and delegates to the Style constructor.
		/// </summary>
		public FontDesigner(ExpressionInfo style, ExpressionInfo family, ExpressionInfo size, ExpressionInfo weight)
			: this(new PageReportModel.Style() { FontStyle = style, FontFamily = family, FontSize = size, FontWeight = weight })
		{
		}
		/// <summary>
		/// Copies values from any IFont. A null font throws when its members are read.
		/// </summary>
		public FontDesigner(IFont font)
			: this(font.FontStyle, font.FontFamily, font.FontSize, font.FontWeight)
		{
		}
		/// <summary>
		/// Same XOR scheme as the other designers, with null members hashed as the two-quote
		/// string.
		/// </summary>
		public override int GetHashCode()
		{
			return (FontStyle ?? "\"\"").GetHashCode()
				^ (FontFamily ?? "\"\"").GetHashCode()
				^ (FontSize ?? "\"\"").GetHashCode()
				^ (FontWeight ?? "\"\"").GetHashCode();
		}
		/// <summary>
		/// Matches any IFont whose four members are equal by object.Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			var val = obj as IFont;
			if (null == val)
				return false;
			return object.Equals(FontStyle, val.FontStyle)
				&& object.Equals(FontFamily, val.FontFamily)
				&& object.Equals(FontSize, val.FontSize)
				&& object.Equals(FontWeight, val.FontWeight);
		}
		/// <summary>
		/// Combines this font and other into a MergedFont. other must be an IFont or the cast
		/// throws InvalidCastException.
		/// </summary>
		object IMergeable.Merge(object other)
		{
			return new MergedFont(new IFont[] { this, (IFont)other });
		}
	}
	/// <summary>
	/// Presents the border colors of a Style: a default plus one per side, all typed as Color
	/// expressions.
	/// </summary>
	internal sealed class BorderColorDesigner : ExpandableStyleDesigner, IBorderColor, IComparable
	{
		private ExpressionInfo _default;
		private ExpressionInfo _left;
		private ExpressionInfo _right;
		private ExpressionInfo _top;
		private ExpressionInfo _bottom;
		public ExpressionInfo Default
		{
			get { return _default; }
		}
		public ExpressionInfo Left
		{
			get { return _left; }
		}
		public ExpressionInfo Right
		{
			get { return _right; }
		}
		public ExpressionInfo Top
		{
			get { return _top; }
		}
		public ExpressionInfo Bottom
		{
			get { return _bottom; }
		}
		public BorderColorDesigner(GrapeCity.ActiveReports.PageReportModel.Style style) : base(style)
		{
			CreateShadowProperties();
		}
		/// <summary>
		/// Only Default is set on the new Style; the per-side colors stay as a new Style leaves
		/// them.
		/// </summary>
		public BorderColorDesigner(ExpressionInfo value) : base(new PageReportModel.Style())
		{
			Style.BorderColor.Default = value;
			CreateShadowProperties();
		}
		public BorderColorDesigner(ExpressionInfo def, ExpressionInfo left, ExpressionInfo right, ExpressionInfo top, ExpressionInfo bottom) : base(new PageReportModel.Style())
		{
			Style.BorderColor.Default = def;
			Style.BorderColor.Left = left;
			Style.BorderColor.Right = right;
			Style.BorderColor.Top = top;
			Style.BorderColor.Bottom = bottom;
			CreateShadowProperties();
		}
		/// <summary>
		/// Copies the five values from any IBorderColor into a new Style.
		/// </summary>
		public BorderColorDesigner(IBorderColor borderColor) : this(borderColor.Default, borderColor.Left, borderColor.Right, borderColor.Top, borderColor.Bottom)
		{
		}
		/// <summary>
		/// Runs last in each constructor, after Style.BorderColor is filled, so the copies reflect
		/// the caller's values.
		/// </summary>
		private void CreateShadowProperties()
		{
			_default = Style.BorderColor.Default;
			_left = Style.BorderColor.Left;
			_right = Style.BorderColor.Right;
			_top = Style.BorderColor.Top;
			_bottom = Style.BorderColor.Bottom;
			// Default uses a standard-values color converter while the four sides use
			// StrictColorConverter. All five share the color editor and the Color base type.
			AddProperty(this, s => s.Default,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<ColorStandardValuesConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
			AddProperty(this, s => s.Left,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StrictColorConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
			AddProperty(this, s => s.Right,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StrictColorConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
			AddProperty(this, s => s.Top,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StrictColorConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
			AddProperty(this, s => s.Bottom,
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(System.Drawing.Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StrictColorConverter>)),
				Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
		}
		public override string StyleParentPropertyName
		{
			get { return "BorderColor"; }
		}

		#region Interface:IComparable
		/// <summary>
		/// Anything that is not an IBorderColor, null included, returns -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			var val = obj as IBorderColor;
			if (null != val)
				return CompareTo(val);
			return -1;
		}
		#endregion
		/// <summary>
		/// Compares member by member in the order Default, Left, Right, Top, Bottom, stopping at
		/// the first non-zero result. A null member on this side gives -1 at its step, so 0 is
		/// reached only when all five of this instance's members are non-null and each compares
		/// equal. For example, with equal Defaults and Lefts, Right.CompareTo(other.Right) decides.
		/// </summary>
		public int CompareTo(IBorderColor other)
		{
			var res = Default == null ? -1 : Default.CompareTo(other.Default);
			if (res == 0)
				res = Left == null ? -1 : Left.CompareTo(other.Left);
			if (res == 0)
				res = Right == null ? -1 : Right.CompareTo(other.Right);
			if (res == 0)
				res = Top == null ? -1 : Top.CompareTo(other.Top);
			if (res == 0)
				res = Bottom == null ? -1 : Bottom.CompareTo(other.Bottom);
			return res;
		}
		/// <summary>
		/// True only when CompareTo returns 0, so the ordering rules above decide equality for any
		/// IBorderColor.
		/// </summary>
		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}
		/// <summary>
		/// XOR of all five member hashes, with null members hashed as the two-quote string.
		/// </summary>
		public override int GetHashCode()
		{
			return (Default ?? "\"\"").GetHashCode()
			^ (Left ?? "\"\"").GetHashCode()
			^ (Right ?? "\"\"").GetHashCode()
			^ (Top ?? "\"\"").GetHashCode()
			^ (Bottom ?? "\"\"").GetHashCode();
		}
	}
}
