/*
 * Exposes a chart Line's color, style and width as expression-valued Border properties. Each proxy
 * property reads and writes the underlying model directly. Ordinary lines default all three to the
 * "Inherit" expression. The constructor flags change this for indicator lines: the color default
 * becomes empty, inherited values in the model are rewritten, and the color description can gain a
 * palette hint. The IMappedStyleDesigner members map each of the three property descriptors back
 * to a parent name under a single fixed property name.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class ChartLineDesigner : ItemDesignerBase<Line>, IMappedStyleDesigner
	{
		/// <summary>
		/// A single shared expression instance serves as the default for every entry in Defaults.
		/// </summary>
		private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

		private static class Defaults
		{
			public static readonly ExpressionInfo BorderColor = InheritValue;
			public static readonly ExpressionInfo BorderStyle = InheritValue;
			public static readonly ExpressionInfo BorderWidth = InheritValue;
		}

		public ChartLineDesigner(Line model, bool isIndicatorLine = false, bool indicatorLineDefaultStyle = false, bool indicatorLineUseDefaultPalette = false) : base(model)
		{
			// For indicator lines the grid default is the empty string, not "Inherit". This
			// matches the model value that is set a few lines below.
			AddProperty(this, x => Color, Categories.Border,
				Attributes.Get<object, DefaultValueAttribute>(isIndicatorLine ? ExpressionInfo.EmptyString : Defaults.BorderColor),
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
				Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<TransparentColorConverter>)), // expression converter
				Attributes.Get<EditorAttribute>(typeof(TransparentColorTypeEditor)), // color editor
				new DescriptionAttribute(Resources.PropertyLineColorDescription + (indicatorLineUseDefaultPalette ? Resources.LeaveEmptyToApplyPalette : "")),
				new DisplayNameAttribute(Resources.PropertyLineColor)
			);
			// This changes the model itself, not just the grid default, so opening the designer
			// with this flag turns an inherited style into "Solid".
			if (model.Style.IsInheritedValue() && indicatorLineDefaultStyle)
				model.Style = ExpressionInfo.FromString("Solid");
			// An inherited color on an indicator line is cleared to empty. With
			// indicatorLineUseDefaultPalette set, the description tells the user that an empty
			// color applies the palette.
			if (model.Color.IsInheritedValue() && isIndicatorLine)
				model.Color = ExpressionInfo.EmptyString;

			AddProperty(this, x => Style, Categories.Border,
				Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderStyle),
				Attributes.Get<ExpressionBaseTypeAttribute>(typeof(LineStyle)),
				Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<EnumExpressionInfoConverter>)), // expression converter with values
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
				new DescriptionAttribute(Resources.PropertyLineStyleDescription),
				new DisplayNameAttribute(Resources.PropertyLineStyle)
			);

			// A width that is entered without a unit is taken in points.
			AddProperty(this, x => x.Width, Categories.Border,
				Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderWidth),
				Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<LengthExpressionInfoConverter>)), // expression converter
				Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
				Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)),
				new DescriptionAttribute(Resources.PropertyLineWidthDescription),
				new DisplayNameAttribute(Resources.PropertyLineWidth)
			);
		}

		/// <summary>
		/// The proxy properties are marked Visible for designer serialization, so their values are
		/// written out even though they only forward to Component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Color { get => Component.Color; set => Component.Color = value; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Width { get => Component.Width; set => Component.Width = value; }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo Style { get => Component.Style; set => Component.Style = value; }

		/// <summary>
		/// Each of Style, Color and Width maps to a parent name equal to its own name. A descriptor
		/// with any other name throws ArgumentOutOfRangeException.
		/// </summary>
		public string GetParentPropertyName(PropertyDescriptor prop)
		{
			switch (prop.Name)
			{
				case nameof(Style): return nameof(Style);
				case nameof(Color): return nameof(Color);
				case nameof(Width): return nameof(Width);
			}

			throw new System.ArgumentOutOfRangeException(nameof(prop));
		}

		/// <summary>
		/// Returns the same name for every descriptor.
		/// </summary>
		public string GetPropertyName(PropertyDescriptor prop)
		{
			return "Default";
		}
	}
}
