/*
 * Type converters that control how the report designer's property grid shows and edits values.
 * They provide a drop-down of field names for expressions, a fixed list of collation designators,
 * a quiet zone typed as a separated list of lengths, and expandable rows for many barcode option
 * objects. The barcode option converters share one pattern: GetProperties picks which
 * sub-properties appear and in what order, and CreateInstance builds a new Design* options object
 * from the dictionary of edited sub-property values, keyed by property name. The
 * *OptionsRootConverter classes refuse text conversion and show an empty string, so their objects
 * change only through sub-properties. SortedEnumConverter orders an enum's drop-down entries by
 * member name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Model = GrapeCity.ActiveReports.Rendering.Components.Barcode.Model;
using Mask = GrapeCity.ActiveReports.Rendering.Components.Barcode.Mask;
using ErrorCorrectionLevel = GrapeCity.ActiveReports.Rendering.Components.Barcode.ErrorCorrectionLevel;
using Pdf417Type = GrapeCity.ActiveReports.Rendering.Components.Barcode.Pdf417Type;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Supplies field names for an expression property's drop-down. Subclasses can supply their own
	/// list by overriding GetFields, which is consulted before the report-level fallbacks.
	/// </summary>
	internal class FieldsListVariantExpressionInfoConverter : VariantExpressionInfoConverter
	{
		///<inheritdoc/>
		override public bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Always true so the grid offers a drop-down; GetValuesExclusive is left to the base
			// class, so free text can still be typed.
			return true;
		}

		///<inheritdoc/>
		override public StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var fields = new StringCollection();
			// Without a container and an instance there is no designer to ask for fields, so an
			// empty list is returned instead of throwing.
			if (context == null || context.Container == null || context.Instance == null)
			{
				return EmptyValuesCollection;
			}
			// The designer host is needed for both fallback lookups below; if the service is
			// missing or of another type, the list is empty.
			var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context);
			if (!(service is IDesignerHost host))
			{
				return EmptyValuesCollection;
			}
			// The selected component decides which data set's fields apply; it may be null, which
			// the later checks tolerate.
			var component = ReportDesignHelpers.GetSelectedComponent(context);
			fields = GetFields(context, component, host);
			// Fields from the subclass hook win outright; the fallbacks run only when the hook
			// returns none, as the base hook always does.
			if (fields.Count > 0)
			{
				return new StandardValuesCollection(fields);
			}
			// A data region, or a custom report item flagged as one, has its own data set. So it
			// never takes the section-root path below, even when placed directly in the body.
			var isDataRegion = component is DataRegion || component is CustomReportItem && ((CustomReportItem) component).IsDataRegion;
			if (component != null && !isDataRegion && component.Parent != null)
			{
				// Plain items sitting directly in the body or a page header or footer get the
				// fields of the section's root control, rather than those of a selected data set.
				if (component.Parent is Body || component.Parent is PageHeaderFooter)
				{
					return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(host));
				}
			}
			// Every remaining case, including a null component, nested items and data regions,
			// uses the data set of the selected components.
			return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(host));
		}

		/// <summary>
		/// Hook for subclasses: return a non-empty collection to replace the fallback lookups
		/// entirely. The base version returns an empty collection, which means "use the fallbacks".
		/// </summary>
		protected virtual StringCollection GetFields(ITypeDescriptorContext context, object value, IDesignerHost host)
		{
			return new StringCollection();
		}
	}

	/// <summary>
	/// Restricts a collation string to a fixed list of designators.
	/// </summary>
	internal sealed class DesignCollationConverter : StringConverter
	{
		/// <inheritdoc />
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <inheritdoc />
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The values come straight from DataSetPagesConstants.CollationDesignators, so the
			// list changes only when that constant set does.
			return new StandardValuesCollection(DataSetPagesConstants.CollationDesignators);
		}

		/// <inheritdoc />
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so the grid offers only listed designators rather than accepting
			// arbitrary text.
			return true;
		}
	}

	/// <summary>
	/// Edits a quiet zone either as one line of four lengths (Left, Right, Top, Bottom) or as four
	/// expandable sub-properties.
	/// </summary>
	internal sealed class QuietZoneConverter : BaseExpandableConverter
	{
		/// <summary>
		/// These names are used both to pick the sub-properties and as keys when reading them back
		/// in CreateInstance, so the two must stay in step.
		/// </summary>
		private const string LeftProp = "Left";
		private const string RightProp = "Right";
		private const string TopProp = "Top";
		private const string BottomProp = "Bottom";

		/// <inheritdoc />
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Non-string input goes to the base converter unchanged.
			if (!(value is string))
			{
				return base.ConvertFrom(context, culture, value);
			}

			var strval = ((string)value).Trim();
			// Defaults fill missing trailing entries, in Left, Right, Top, Bottom order; the sides
			// share QuietZoneDefault while top and bottom have their own defaults.
			var defaults = new[] {
				GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.QuietZoneDefault,
				GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.QuietZoneDefault,
				GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.QuietZoneTopDefault,
				GrapeCity.ActiveReports.Rendering.Components.Barcode.BarcodeUtils.BarcodeConstants.QuietZoneBottomDefault
			};
			// Blank or whitespace-only text resets all four sides to their defaults instead of
			// failing to parse.
			if (string.IsNullOrEmpty(strval))
			{
				return new DesignQuietZone(defaults[0], defaults[1], defaults[2], defaults[3]);
			}
			// The text is split by GetValuesFromList, which receives the culture for list
			// separation.
			var values = GetValuesFromList(strval, culture);
			var cnt = values.Length;
			// Five or more entries are rejected; fewer than four are allowed and padded.
			if (cnt > 4)
			{
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			var conv = new LengthConverter();
			var args = new Length[4];
			for (var i = 0; i < 4; ++i)
			{
				// Example: "1in, 2in" gives Left 1in and Right 2in, then Top and Bottom take
				// QuietZoneTopDefault and QuietZoneBottomDefault. Each supplied entry is parsed by
				// LengthConverter, so a bad length fails there.
				args[i] = i < cnt ? (Length)conv.ConvertFrom(context, culture, values[i]) : defaults[i];
			}
			return new DesignQuietZone(args[0], args[1], args[2], args[3]);
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Produces "Left, Right, Top, Bottom" text that ConvertFrom can read back, using the
			// same culture's list separator.
			if (destinationType == typeof(string))
			{
				// Any value other than a DesignQuietZone, including null, shows as an empty string
				// instead of throwing.
				if (!(value is DesignQuietZone)) return string.Empty;
				var qz = (DesignQuietZone)value;
				// A null culture falls back to the UI culture, so the separator still matches the
				// user's locale.
				if (culture == null) culture = CultureInfo.CurrentUICulture;
				// The separator is the culture's list separator plus a space; under en-US it is ",
				// ".
				var separator = culture.TextInfo.ListSeparator + " ";
				var stb = new StringBuilder(30);
				var conv = new LengthExpressionInfoConverter();
				stb.Append(conv.ConvertTo(context, culture, qz.Left, typeof(string)));
				stb.Append(separator);
				stb.Append(conv.ConvertTo(context, culture, qz.Right, typeof(string)));
				stb.Append(separator);
				stb.Append(conv.ConvertTo(context, culture, qz.Top, typeof(string)));
				stb.Append(separator);
				stb.Append(conv.ConvertTo(context, culture, qz.Bottom, typeof(string)));
				return stb.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The order here is the order of the sub-properties in the grid.
			return GetProperties(context, value, attributes, new[] { LeftProp, RightProp, TopProp, BottomProp });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Rebuilds the quiet zone from the four edited lengths; each key must be present,
			// because the values are unboxed to Length directly.
			var left = (Length)propertyValues[LeftProp];
			var right = (Length)propertyValues[RightProp];
			var top = (Length)propertyValues[TopProp];
			var bottom = (Length)propertyValues[BottomProp];
			return new DesignQuietZone(left, right, top, bottom);
		}
	}

	/// <summary>
	/// Expandable row for barcode supplement options; the row itself shows no text, and editing
	/// happens only through its sub-properties.
	/// </summary>
	internal sealed class SupplementOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Returning false for both directions prevents the row from being typed into or
			// converted as text.
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// An empty string keeps the parent row blank in the grid while the sub-properties
			// carry the values.
			return "";
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Names listed here choose and order the visible sub-properties.
			return GetProperties(context, value, attributes, new[] { "Value", "CaptionLocaion", "BarHeight", "Spacing" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// CreateInstance reads the dictionary by name and casts each entry to the type that
			// the DesignSupplementOptions constructor expects.
			var value = (ExpressionInfo)propertyValues["Value"];
			var barHeight = (Length)propertyValues["BarHeight"];
			var captionLocation = (BarCodeCaptionPosition)propertyValues["CaptionLocation"];
			var spacing = (Length)propertyValues["Spacing"];
			return new DesignSupplementOptions(value, captionLocation, barHeight, spacing);
		}
	}

	/// <summary>
	/// Expandable row for RSS expanded stacked options, whose only sub-property is the row count.
	/// </summary>
	internal sealed class RssExpandedStackedOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// A single sub-property is shown, so the expanded row has one child.
			return GetProperties(context, value, attributes, new[] { "RowCount" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The row count is unboxed straight to int when the object is rebuilt.
			return new DesignRssExpandedStackedOptions((int)propertyValues["RowCount"]);
		}
	}

	/// <summary>
	/// Expandable row for PDF417 options: columns, rows, error correction level and symbol type.
	/// </summary>
	internal sealed class Pdf417OptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Columns", "Rows", "ErrorCorrectionLevel", "Type" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The four values are unboxed to the exact types that the DesignPdf417Options
			// constructor takes; a value of another type would fail the cast.
			var columns = (int)propertyValues["Columns"];
			var rows = (int)propertyValues["Rows"];
			var level = (ErrorCorrectionLevel)propertyValues["ErrorCorrectionLevel"];
			var type = (Pdf417Type)propertyValues["Type"];
			return new DesignPdf417Options(columns, rows, level, type);
		}
	}

	/// <summary>
	/// Expandable row for MicroPDF417 options, including segment index, count and file ID for split
	/// symbols.
	/// </summary>
	internal sealed class MicroPDF417OptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "CompactionMode", "Version", "SegmentIndex", "SegmentCount", "FileID" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Compaction mode and version use the designer-side enums from Designers.Barcode, not
			// the rendering ones.
			var mode = (Designers.Barcode.SymbolCompactionMode)propertyValues["CompactionMode"];
			var version = (Designers.Barcode.SymbolVersion)propertyValues["Version"];
			var index = (int)propertyValues["SegmentIndex"];
			var count = (int)propertyValues["SegmentCount"];
			var id = (int)propertyValues["FileID"];
			return new DesignMicroPdf417Options(mode, version, index, count, id);
		}
	}

	/// <summary>
	/// Expandable row for GS1 composite options: the composite type and an expression value.
	/// </summary>
	internal sealed class GS1CompositeOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Type", "Value" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Value is an ExpressionInfo, so the composite data can be an expression rather than
			// fixed text.
			var type = (Designers.Barcode.CompositeType)propertyValues["Type"];
			var value = (ExpressionInfo)propertyValues["Value"];
			return new DesignGS1CompositeOptions(type, value);
		}
	}

	/// <summary>
	/// Enum converter whose standard values are sorted by member name instead of numeric value.
	/// </summary>
	internal sealed class SortedEnumConverter : EnumConverter
	{
		/// <inheritdoc />
		public SortedEnumConverter(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// Comparer that EnumConverter uses to order standard values; it compares the names of the
		/// converter's enum members.
		/// </summary>
		private class EnumSortComparer : IComparer
		{
			private readonly SortedEnumConverter _converter;

			internal EnumSortComparer(SortedEnumConverter converter)
			{
				_converter = converter;
			}

			public int Compare(object x, object y)
			{
				// Starting from empty strings means an object that is not of the enum type sorts
				// as "" and lands before the named members.
				string xValue = string.Empty;
				string yValue = string.Empty;

				// Only exact instances of EnumType are named; boxed integers or other types keep
				// the empty string.
				if (x.GetType() == _converter.EnumType)
				{
					xValue = Enum.GetName(_converter.EnumType, x);
				}

				if (y.GetType() == _converter.EnumType)
				{
					yValue = Enum.GetName(_converter.EnumType, y);
				}

				// Uses string.CompareTo, a culture-sensitive comparison. Example: members Zeta = 0
				// and Alpha = 1 are listed as Alpha, then Zeta.
				return xValue.CompareTo(yValue);
			}
		}

		/// <inheritdoc />
		protected override IComparer Comparer => new EnumSortComparer(this);
	}

	/// <summary>
	/// Expandable row for QR code options; the sub-properties appear in the order listed in
	/// GetProperties.
	/// </summary>
	internal sealed class QRCodeOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return "";
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Connection", "ConnectionNumber", "Version", "ErrorLevel", "Mask", "Model", "Encoding" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The constructor's argument order differs from the display order, so the values are
			// read by name and passed positionally.
			var connectionNumber = (int)propertyValues["ConnectionNumber"];
			var version = (int)propertyValues["Version"];
			var connection = (bool)propertyValues["Connection"];
			var level = (Designers.Barcode.ErrorLevel)propertyValues["ErrorLevel"];
			var mask = (Mask)propertyValues["Mask"];
			var model = (Model)propertyValues["Model"];
			var encoding = (int)propertyValues["Encoding"];
			return new DesignQRCodeOptions(connection, connectionNumber, version, level, mask, model, encoding);
		}
	}

	/// <summary>
	/// Expandable row for Micro QR options. CreateInstance also forces the error level into a
	/// combination allowed for the chosen version.
	/// </summary>
	internal sealed class MicroQRCodeOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return "";
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Version", "ErrorLevel", "Mask", "Encoding" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The checks below compare the ToString text of the raw values, meaning enum member
			// names such as "M1" or "Q".
			var version = (Designers.Barcode.MicroQRVersion)propertyValues["Version"];
			var level = (Designers.Barcode.MicroQRErrorLevel)propertyValues["ErrorLevel"];
			// Version M1 always ends with error level None, whatever was chosen.
			if (propertyValues["Version"].ToString() == "M1")
				level = Designers.Barcode.MicroQRErrorLevel.None;
			// For M2 and M3, a Q level drops to L; for example, M3 with Q becomes M3 with L, while
			// M4 with Q stays Q.
			if (propertyValues["Version"].ToString() == "M2" || propertyValues["Version"].ToString() == "M3")
			{
				if (propertyValues["ErrorLevel"].ToString() == "Q")
					level = Designers.Barcode.MicroQRErrorLevel.L;
			}
			// A version other than M1 never keeps None: it is raised to L. Because M1 is excluded,
			// it keeps the None set above.
			if (propertyValues["Version"].ToString() != "M1" && propertyValues["ErrorLevel"].ToString() == "None")
				level = Designers.Barcode.MicroQRErrorLevel.L;
			var mask = (Designers.Barcode.MicroQRMask)propertyValues["Mask"];
			var encoding = (int)propertyValues["Encoding"];
			return new DesignMicroQRCodeOptions(version, level, mask, encoding);
		}
	}

	/// <summary>
	/// Expandable row for EAN-128 FNC1 options: dpi, module size and bar adjustment, all integers.
	/// </summary>
	internal sealed class Ean128Fnc1OptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Dpi", "ModuleSize", "BarAdjust" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// All three values are unboxed to int; a value of another numeric type would fail the
			// cast.
			var dpi = (int)propertyValues["Dpi"];
			var modSize = (int)propertyValues["ModuleSize"];
			var barAdj = (int)propertyValues["BarAdjust"];
			return new DesignEan128Fnc1Options(dpi, modSize, barAdj);
		}
	}

	/// <summary>
	/// Expandable row for Aztec options; the name constants are internal so other designer code can
	/// refer to the same keys.
	/// </summary>
	internal sealed class AztecOptionsRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// The same constants choose the sub-properties and read them back, so one name cannot
		/// differ between the two steps.
		/// </summary>
		internal const string ErrorCorrectionPropertyName = "ErrorCorrection";
		internal const string LayersPropertyName = "Layers";
		internal const string EncodingPropertyName = "Encoding";

		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { ErrorCorrectionPropertyName, LayersPropertyName, EncodingPropertyName });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Arguments are taken in the constructor's order: error correction, layers, encoding.
			return new DesignAztecOptions(
				(int)propertyValues[ErrorCorrectionPropertyName],
				(int)propertyValues[LayersPropertyName],
				(int)propertyValues[EncodingPropertyName]);
		}
	}

	/// <summary>
	/// Expandable row for Data Matrix options, covering both ECC 200 and ECC 000-140 settings
	/// together with structured-append fields.
	/// </summary>
	internal sealed class DataMatrixOptionsRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Each constant serves both as a displayed sub-property name and as a CreateInstance key.
		/// </summary>
		internal const string EccModePropertyName = "EccMode";
		internal const string Ecc200SymbolSizePropertyName = "Ecc200SymbolSize";
		internal const string Ecc200EncodingModePropertyName = "Ecc200EncodingMode";
		internal const string Ecc000_140SymbolSizePropertyName = "Ecc000_140SymbolSize";
		internal const string StructuredAppendPropertyName = "StructuredAppend";
		internal const string StructureNumberPropertyName = "StructureNumber";
		internal const string FileIdentifierPropertyName = "FileIdentifier";
		internal const string EncodingPropertyName = "Encoding";

		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// This array fixes the grid order, which differs from the constructor's argument order
			// used in CreateInstance.
			var propertyDescriptors = new[]
			{
				EccModePropertyName,
				Ecc200SymbolSizePropertyName,
				Ecc200EncodingModePropertyName,
				Ecc000_140SymbolSizePropertyName,
				StructuredAppendPropertyName,
				StructureNumberPropertyName,
				FileIdentifierPropertyName,
				EncodingPropertyName
			};
			return GetProperties(context, value, attributes, propertyDescriptors);
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The file identifier is unboxed as byte, not int, so the property's value must really
			// be a byte.
			return new DesignDataMatrixOptions(
				(BarCodes.DataMatrixEcc000_140SymbolSize)propertyValues[Ecc000_140SymbolSizePropertyName],
				(BarCodes.DataMatrixEcc200EncodingMode)propertyValues[Ecc200EncodingModePropertyName],
				(BarCodes.DataMatrixEcc200SymbolSize)propertyValues[Ecc200SymbolSizePropertyName],
				(BarCodes.DataMatrixEccMode)propertyValues[EccModePropertyName],
				(byte)propertyValues[FileIdentifierPropertyName],
				(int)propertyValues[StructureNumberPropertyName],
				(bool)propertyValues[StructuredAppendPropertyName],
				(int)propertyValues[EncodingPropertyName]);
		}
	}

	/// <summary>
	/// Expandable row for Code 49 options: the grouping flag and the group number.
	/// </summary>
	internal sealed class Code49OptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc />
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return "";
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Grouping", "GroupNumber" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The group number is passed as given; any range check is left to DesignCode49Options.
			var groupNumber = (int)propertyValues["GroupNumber"];
			return new DesignCode49Options(
				(bool)propertyValues["Grouping"],
				groupNumber);
		}
	}

	/// <summary>
	/// Expandable row for MaxiCode options, with a single Mode sub-property.
	/// </summary>
	internal sealed class MaxiCodeOptionsRootConverter : BaseExpandableConverter
	{
		/// <inheritdoc />
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <inheritdoc />
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <inheritdoc/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		/// <inheritdoc />
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new[] { "Mode" });
		}

		/// <inheritdoc />
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Mode is unboxed to the BarCodes.MaxiCodeMode enum when the options object is
			// rebuilt.
			return new DesignMaxiCodeOptions((BarCodes.MaxiCodeMode)propertyValues["Mode"]);
		}
	}
}
