/*
 * Exposes one range of a bullet gauge in the designer as a compound property whose values live in
 * custom properties of a report item. Its constructor registers two properties, a bound expression
 * and a backdrop fill style, both keyed by the substitution name it is given. InitDefaultValues
 * builds the backdrop default string that the fill style receives. The BoundValue and Backdrop
 * accessors read and write through those registered properties rather than holding values. The
 * nested converter shows each range as its substitution name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	/// <summary>
	/// RangeConverter turns a range into its substitution name whenever a string form is asked for,
	/// so the property grid lists each range under its indexed key.
	/// </summary>
	[TypeConverter(typeof(BulletRange.RangeConverter))]
	internal sealed class BulletRange : CompoundType
	{
			private readonly string _name;
			/// <summary>
			/// Backdrop default in the form "Style, Color" or "Style, Color, Color", built by
			/// InitDefaultValues; the constructor body reads it, so it must be set before that body
			/// runs, or the fill style receives null.
			/// </summary>
			private string _defaultBackdrop;

			private const string BoundValuePropertyName = "Bound";
			private const string BackdropPropertyName = "Backdrop";

			/// <summary>
			/// Initializes a new instance of the <see cref="BulletRange"/> class.
			/// </summary>
			public BulletRange(CustomReportItem reportItem, string substitution, string defaultValue)
				: base(reportItem, defaultValue)
			{
				_name = substitution;
				// The stored key combines the substitution with "Bound", so each indexed range
				// such as "S[0]" keeps its own bound expression on the shared report item.
				CustomProperties.Add(CustomProperty.Create(BoundValuePropertyName,
					GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, BoundValuePropertyName), typeof (ExpressionInfo),
					new Attribute[]
					{
						new DefaultValueAttribute((string) ExpressionInfo.FromString(string.Empty)),
						new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
						new TypeConverterAttribute(typeof (StringExpressionInfoConverter))
					}));
				CustomProperties.Add(CompoundProperty.Create(BackdropPropertyName,
					new DesignFillStyle(CustomReportItem, substitution, _defaultBackdrop), new Attribute[0]));
			}

			/// <summary>
			/// Initializes default values
			/// </summary>
			protected override void InitDefaultValues(string[] defaultValues)
			{
				// Built-in defaults fill any position the caller leaves out: given {" Solid",
				// "Red"} the result is {"Solid", "Red", "White"}, giving "Solid, Red, White";
				// given an empty array it stays {"None", "Gray", "White"}.
				var defaults = new[] {"None", "Gray", "White"};
				for (var i = 0; i < defaults.Length && i < defaultValues.Length; i++)
				{
					defaults[i] = defaultValues[i].Trim();
				}
				// A "None" style uses only one color, so the third value is dropped and the
				// default becomes "None, Gray".
				if (defaults[0] == "None")
				{
					_defaultBackdrop = $"{defaults[0]}, {defaults[1]}";
				}
				else
				{
					_defaultBackdrop = $"{defaults[0]}, {defaults[1]}, {defaults[2]}";
				}
			}

			/// <summary>
			/// Gets or sets value in report's designer
			/// </summary>
			public ExpressionInfo BoundValue
			{
				// Nothing is cached: each get and set goes to the report item, so resetting those
				// stored properties also changes what this range reports.
				get { return (ExpressionInfo) CustomProperties[BoundValuePropertyName].GetValue(CustomReportItem); }
				set { CustomProperties[BoundValuePropertyName].SetValue(CustomReportItem, value); }
			}

			/// <summary>
			/// Gets a typed compound property
			/// </summary>
			public DesignFillStyle Backdrop
			{
				get { return (DesignFillStyle)CustomProperties[BackdropPropertyName].GetValue(CustomReportItem); }
			}

			/// <inheritdoc />
			public override string ToString()
			{
				return _name;
			}

			internal class RangeConverter : CompoundTypeConverter
			{
				/// <inheritdoc />
				public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
					Type destinationType)
				{
					if (destinationType == typeof (string))
					{
						return value.ToString();
					}
					return base.ConvertTo(context, culture, value, destinationType);
				}
			}
		}
}
