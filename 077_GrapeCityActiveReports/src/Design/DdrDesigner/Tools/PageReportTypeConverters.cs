/*
 * Provides type converters that a designer property grid uses to edit report model properties,
 * turning typed text into ExpressionInfo values and back. The scalar converters parse text with a
 * fixed result type and fetch an IExpressionEvaluatorService from the descriptor context. When one
 * is found, they validate the text and replace constants with normalized invariant text, or reject
 * out-of-range and unknown values. Non-constant expressions are kept unchanged.
 * BaseExpandableConverter and its subclasses show nested objects as ShadowProperty rows in a fixed
 * order and rebuild the object from the edited sub-values, while ActionRootConverter only supplies
 * a label.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Windows.Forms.Design.Behavior;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Converts text to an integer ExpressionInfo whose constant value must lie in the inclusive
	/// range _min.._max. Expressions that are not constants are never range-checked.
	/// </summary>
	internal class NumeralVariantExpressionInfoConverter : ExpressionInfoConverterBase
	{
		private readonly int _min;

		private readonly int _max;

		/// <summary>
		/// Uses the default inclusive range of 1 to 7.
		/// </summary>
		public NumeralVariantExpressionInfoConverter()
			: this(1, 7)
		{
		}

		public NumeralVariantExpressionInfoConverter(int min, int max)
		{
			_min = min;
			_max = max;
		}

		/// <summary>
		/// The result is returned unvalidated when there is no context or no evaluator service.
		/// With a service, "3" evaluates to 3, which is inside 1..7, and is stored as "3". "9" and
		/// any non-integer constant throw InvalidExpressionNumeralVariant, and text the evaluator
		/// rejects throws InvalidExpressionFormat.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string text)
			{
				ExpressionInfo expressionInfo = ExpressionInfo.FromString(text as string, ExpressionResultType.Integer);
				if (context == null)
				{
					return expressionInfo;
				}
				if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluatorService)
				{
					if (!expressionEvaluatorService.IsValid(expressionInfo))
					{
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					}
					if (!expressionInfo.IsConstant)
					{
						return expressionInfo;
					}
					if (expressionInfo.ResultType != ExpressionResultType.Integer)
					{
						throw new ArgumentException(CommonResources.InvalidExpressionNumeralVariant);
					}
					int num = Convert.ToInt32(expressionEvaluatorService.Evaluate(expressionInfo));
					if (num < _min || num > _max)
					{
						throw new ArgumentException(CommonResources.InvalidExpressionNumeralVariant);
					}
					// Rebuilds the expression from the evaluated number, so every accepted
					// constant is stored as plain invariant digits.
					return ExpressionInfo.FromString(Convert.ToString(num, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
				}
				return expressionInfo;
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// An empty expression shows as an empty string, and an integer expression shows as its
		/// bare text. Any other result type is shown with a leading "=". A null value is not
		/// handled here and falls through to the base converter.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is ExpressionInfo)
				{
					ExpressionInfo expressionInfo = (ExpressionInfo)value;
					if (expressionInfo.IsEmptyExpression())
					{
						return string.Empty;
					}
					if (expressionInfo.ResultType != ExpressionResultType.Integer)
					{
						return "=" + expressionInfo.Expression;
					}
					return expressionInfo.Expression;
				}
				if (value != null)
				{
					return value.ToString();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// The list is capped at 10 regardless of _max. The default 1..7 gives seven entries, while
		/// a 1..20 range lists only 1..10, and min above the cap gives none. Each entry goes
		/// through ConvertFromString, which passes no context, so the entries skip the evaluator
		/// checks.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(Range(_min, Math.Min(_max, 10)).Select((int i) => ConvertFromString(i.ToString(CultureInfo.InvariantCulture))).ToArray());
		}

		/// <summary>
		/// Yields min through max inclusive, and yields nothing when min is greater than max.
		/// </summary>
		private static IEnumerable<int> Range(int min, int max)
		{
			for (int i = min; i <= max; i++)
			{
				yield return i;
			}
		}
	}
	/// <summary>
	/// Validates and normalizes integer expressions like the numeral-variant converter, but places
	/// no bounds on the constant value.
	/// </summary>
	internal sealed class IntegerExpressionInfoConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				ExpressionInfo expressionInfo = ExpressionInfo.FromString(value as string, ExpressionResultType.Integer);
				if (context == null)
				{
					return expressionInfo;
				}
				if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluatorService)
				{
					if (!expressionEvaluatorService.IsValid(expressionInfo))
					{
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					}
					if (!expressionInfo.IsConstant)
					{
						return expressionInfo;
					}
					if (expressionInfo.ResultType != ExpressionResultType.Integer)
					{
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);
					}
					// A failure while rebuilding the normalized text from the value is reported as
					// InvalidExpressionInteger.
					int value2 = DesignerUtilities.Evaluate<int>(expressionEvaluatorService, expressionInfo);
					try
					{
						return ExpressionInfo.FromString(Convert.ToString(value2, CultureInfo.InvariantCulture), ExpressionResultType.Integer);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionInteger);
					}
				}
				return expressionInfo;
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Unlike the numeral-variant converter, a null value shows here as an empty string instead
		/// of reaching the base converter.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				ExpressionInfo expressionInfo = value as ExpressionInfo;
				if (expressionInfo != null)
				{
					if (expressionInfo.IsEmptyExpression())
					{
						return string.Empty;
					}
					if (expressionInfo.ResultType != ExpressionResultType.Integer)
					{
						return "=" + expressionInfo.Expression;
					}
					return expressionInfo.Expression;
				}
				if (value == null)
				{
					return string.Empty;
				}
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	/// <summary>
	/// Adds a non-negative check on top of the double parsing: a constant such as "-0.5" is
	/// rejected, while "0" and non-constant expressions pass. The exception names the edited
	/// property when the context carries a descriptor.
	/// </summary>
	internal class PositiveDoubleExpressionInfoConverter : DoubleExpressionInfoConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			ExpressionInfo expressionInfo = (ExpressionInfo)base.ConvertFrom(context, culture, value);
			if (context == null)
			{
				return expressionInfo;
			}
			// The conditions are checked in order, so a value is evaluated only after the service,
			// a non-null result and a constant expression are all confirmed.
			if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluatorService && expressionInfo != null && expressionInfo.IsConstant && DesignerUtilities.Evaluate<double>(expressionEvaluatorService, expressionInfo) < 0.0)
			{
				if (context.PropertyDescriptor == null)
				{
					throw new ArgumentOutOfRangeException();
				}
				throw new ArgumentOutOfRangeException(context.PropertyDescriptor.Name, CommonResources.RequireNonNegativeValue);
			}
			return expressionInfo;
		}
	}
	/// <summary>
	/// Converts text to a Float ExpressionInfo, normalizing constants to invariant number text and
	/// rejecting text the evaluator cannot handle.
	/// </summary>
	internal class DoubleExpressionInfoConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// The culture's decimal separator is replaced by the invariant one before parsing,
				// so "1,5" typed under a comma culture is stored as "1.5". Only text that is a number
				// in that culture is changed, so the commas between function arguments stay.
				string text = (value as string).ExpandShortenedText();
				if (culture.NumberFormat.NumberDecimalSeparator != CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator && double.TryParse(text, NumberStyles.Float, culture, out _))
				{
					text = text.Replace(culture.NumberFormat.NumberDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
				}
				ExpressionInfo expressionInfo = ExpressionInfo.FromString(text, ExpressionResultType.Float);
				// Empty text is returned as an empty expression and never reaches the evaluator.
				if (context == null || string.IsNullOrEmpty(text))
				{
					return expressionInfo;
				}
				if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluatorService)
				{
					if (!expressionEvaluatorService.IsValid(expressionInfo))
					{
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					}
					if (!expressionInfo.IsConstant)
					{
						return expressionInfo;
					}
					// Any failure while evaluating the constant or rebuilding its text becomes
					// InvalidExpressionDouble. For example, "1.50" evaluates to 1.5 and is stored
					// as "1.5".
					try
					{
						double value2 = DesignerUtilities.Evaluate<double>(expressionEvaluatorService, expressionInfo);
						return ExpressionInfo.FromString(Convert.ToString(value2, CultureInfo.InvariantCulture), ExpressionResultType.Float);
					}
					catch
					{
						throw new ArgumentException(CommonResources.InvalidExpressionDouble);
					}
				}
				return expressionInfo;
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Both Float and Decimal result types are shown without the leading "=".
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				ExpressionInfo expressionInfo = value as ExpressionInfo;
				if (expressionInfo != null)
				{
					if (expressionInfo.IsEmptyExpression())
					{
						return string.Empty;
					}
					if (expressionInfo.ResultType != ExpressionResultType.Float && expressionInfo.ResultType != ExpressionResultType.Decimal)
					{
						return "=" + expressionInfo.Expression;
					}
					return expressionInfo.Expression;
				}
				if (value == null)
				{
					return string.Empty;
				}
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	/// <summary>
	/// Restricts a string property to a fixed list of names that subclasses supply. Empty text maps
	/// to the subclass default, and constants must match a listed name, while non-constant
	/// expressions are accepted as typed.
	/// </summary>
	internal abstract class ExtendedEnumExpressionInfoConverter : ExpressionInfoConverterBase
	{
		private StandardValuesCollection _standardValues;

		protected abstract string[] GetPseudoEnums();

		protected abstract ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				if (string.IsNullOrEmpty((string)value))
				{
					// Empty or null text yields the subclass default, not an empty expression.
					return GetDefaultExpression(context);
				}
				ExpressionInfo expressionInfo = ExpressionInfo.FromString((string)value);
				if (context == null)
				{
					return expressionInfo;
				}
				if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService expressionEvaluatorService)
				{
					if (!expressionEvaluatorService.IsValid(expressionInfo))
					{
						throw new ArgumentException(CommonResources.InvalidExpressionFormat);
					}
					// The constant is evaluated before the IsConstant check, and a result that is
					// not a string becomes null, which matches no name.
					string text = expressionEvaluatorService.Evaluate(expressionInfo) as string;
					if (!expressionInfo.IsConstant)
					{
						return expressionInfo;
					}
					string[] pseudoEnums = GetPseudoEnums();
					foreach (string pseudoEnum in pseudoEnums)
					{
						// Matching ignores case, and the listed spelling is stored, so "hebrew"
						// becomes "Hebrew".
						if (string.Compare(pseudoEnum, text, ignoreCase: true, CultureInfo.InvariantCulture) == 0)
						{
							return ExpressionInfo.FromString(pseudoEnum, ExpressionResultType.String);
						}
					}
					// The error lists every allowed name, joined by the culture's list separator
					// plus a space.
					string allowedNames = string.Join(culture.TextInfo.ListSeparator + " ", pseudoEnums);
					throw new ArgumentException(CommonResources.InvalidExpressionEnumerator + allowedNames);
				}
				return expressionInfo;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// The collection is built on the first call and cached on this converter instance, then
		/// reused for every later context.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] pseudoEnums = GetPseudoEnums();
			if (_standardValues == null)
			{
				object[] array = new object[pseudoEnums.Length];
				int index = 0;
				foreach (string value in pseudoEnums)
				{
					array[index++] = ExpressionInfo.FromString(value, ExpressionResultType.String);
				}
				_standardValues = new StandardValuesCollection(array);
			}
			return _standardValues;
		}
	}
	/// <summary>
	/// Supplies the calendar names accepted as constants, with DesignerDefaults.Calendar used for
	/// empty input.
	/// </summary>
	internal sealed class CalendarExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
	{
		private static string[] _pseudoEnumValues = new string[12]
		{
			"Gregorian", "Gregorian Arabic", "Gregorian Middle East French", "Gregorian Transliterated English", "Gregorian Transliterated French", "Gregorian US English", "Hebrew", "Hijri", "Japanese", "Korea",
			"Taiwan", "Thai Buddhist"
		};

		protected override string[] GetPseudoEnums()
		{
			return _pseudoEnumValues;
		}

		protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
		{
			return DesignerDefaults.Calendar;
		}
	}
	/// <summary>
	/// Accepts only the two writing-mode names as constants, with DesignerDefaults.WritingMode used
	/// for empty input.
	/// </summary>
	internal sealed class WritingModeExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
	{
		private static string[] _pseudoEnumValues = new string[2] { "lr-tb", "tb-rl" };

		protected override string[] GetPseudoEnums()
		{
			return _pseudoEnumValues;
		}

		protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
		{
			return DesignerDefaults.WritingMode;
		}
	}
	/// <summary>
	/// Base for expandable converters whose sub-properties are wrapped as ShadowProperty
	/// descriptors. Their attributes come from the designer's shadow properties when one can be
	/// found.
	/// </summary>
	public abstract class BaseExpandableConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// The two fields form a one-entry cache that maps the last component looked up to its
		/// designer.
		/// </summary>
		private object _lastEvaluatedObject;

		private ReportComponentDesigner _designer;

		/// <summary>
		/// Splits a list on the first character of the culture's list separator, keeping separators
		/// inside balanced parentheses. With ",", the text "a, f(b, (c)), d" yields "a", "f(b,
		/// (c))" and "d". A null culture means CurrentUICulture, and null or empty text gives an
		/// empty array.
		/// </summary>
		internal static string[] GetValuesFromList(string value, CultureInfo culture)
		{
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			Regex regex = new Regex($"(?<=({culture.TextInfo.ListSeparator[0]}|^))(?>[^(){culture.TextInfo.ListSeparator[0]}]+ |\\((?> [^()]+ | \\( (?<pnths>) | \\) (?<-pnths>) )* (?(pnths)(?!))\\))*", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			string[] array = null;
			if (value != null && value != string.Empty)
			{
				MatchCollection matchCollection = regex.Matches(value);
				array = new string[matchCollection.Count];
				for (int i = 0; i < matchCollection.Count; i++)
				{
					// Items are trimmed because the spaces after a separator belong to the next
					// match.
					array[i] = matchCollection[i].Value.Trim();
				}
			}
			else
			{
				array = new string[0];
			}
			return array;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Wraps each base descriptor in a ShadowProperty and then orders the rows by
		/// propertySortOrder, so the names in that list come first. An empty or null base
		/// collection is returned unchanged.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes, string[] propertySortOrder)
		{
			PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
			if (properties == null || properties.Count <= 0)
			{
				return properties;
			}
			string text = string.Empty;
			// The name of the property being expanded is used to step from the edited object to
			// the nested object, whose shadow properties supply the attributes.
			if (context != null && context.PropertyDescriptor != null)
			{
				text = context.PropertyDescriptor.Name;
			}
			ArrayList arrayList = new ArrayList(properties.Count);
			foreach (PropertyDescriptor item in properties)
			{
				Attribute[] shadowPropertyAttributes = GetShadowPropertyAttributes(context?.Instance, text, item.Name);
				// When no shadow property exists, attributes come from PropertyAttributeRegistry
				// followed by the descriptor's own attributes. Each description is treated as a
				// resource key and replaced by its CommonResources text.
				if (shadowPropertyAttributes == null)
				{
					List<Attribute> list = new List<Attribute>();
					Attribute[] array = PropertyAttributeRegistry.CreateAttributes(item.ComponentType, item.Name).Concat(item.Attributes.Cast<Attribute>()).ToArray();
					foreach (Attribute attribute in array)
					{
						if (attribute is DescriptionAttribute)
						{
							string description = ((DescriptionAttribute)attribute).Description;
							string @string = CommonResources.ResourceManager.GetString(description);
							list.Add(new DescriptionAttribute(@string));
						}
						else
						{
							list.Add(attribute);
						}
					}
					arrayList.Add(new ShadowProperty(item, item.Name, item.Name, list.ToArray()));
				}
				else
				{
					arrayList.Add(new ShadowProperty(item, item.Name, item.Name, shadowPropertyAttributes));
				}
			}
			properties = new PropertyDescriptorCollection((PropertyDescriptor[])arrayList.ToArray(typeof(PropertyDescriptor)));
			return properties.Sort(propertySortOrder);
		}

		/// <summary>
		/// The cache is checked by reference equality and is filled only when a
		/// ReportComponentDesigner is found. A miss, or a component with no site or designer host,
		/// is looked up again on every call.
		/// </summary>
		private ReportComponentDesigner GetDesigner(object value)
		{
			if (_lastEvaluatedObject == value)
			{
				return _designer;
			}
			if (value is IComponent && ((IComponent)value).Site != null && ((IComponent)value).Site.GetService(typeof(IDesignerHost)) is IDesignerHost)
			{
				var designer = ((IDesignerHost)((IComponent)value).Site.GetService(typeof(IDesignerHost))).GetDesigner((IComponent)value) as ReportComponentDesigner;
				if (designer != null)
				{
					_designer = designer;
					_lastEvaluatedObject = (IComponent)value;
				}
				return designer;
			}
			return null;
		}

		/// <summary>
		/// Item designers supply the property and its owner directly. Other values must be sited
		/// components whose host designer holds the shadow property, and the designer itself is the
		/// instance. A null value or empty name leaves both outputs null.
		/// </summary>
		private void GetShadowProperty(object value, string propName, out ShadowProperty shadowProp, out object instance)
		{
			shadowProp = null;
			instance = null;
			if (value == null || string.IsNullOrEmpty(propName))
			{
				return;
			}
			if (value is ItemDesignerBase)
			{
				ItemDesignerBase itemDesignerBase = value as ItemDesignerBase;
				PropertyDescriptorCollection properties = itemDesignerBase.GetProperties();
				shadowProp = properties[propName] as ShadowProperty;
				instance = itemDesignerBase.GetPropertyOwner(shadowProp);
			}
			else
			{
				ReportComponentDesigner designer = GetDesigner(value);
				if (designer != null)
				{
					shadowProp = designer.ShadowProperties[propName] as ShadowProperty;
					instance = designer;
				}
			}
		}

		private ShadowProperty GetShadowProperty(object value, string propName)
		{
			object instance;
			ShadowProperty shadowProp;
			GetShadowProperty(value, propName, out shadowProp, out instance);
			return shadowProp;
		}

		/// <summary>
		/// Returns the current value of the named shadow property, or null when either the property
		/// or its owner cannot be found.
		/// </summary>
		private object GetInstance(object connection, string value)
		{
			object instance;
			ShadowProperty shadowProp;
			GetShadowProperty(connection, value, out shadowProp, out instance);
			if (shadowProp == null || instance == null)
			{
				return null;
			}
			return shadowProp.GetValue(instance);
		}

		/// <summary>
		/// Performs a two-step lookup. When a parent name is given, the connection first becomes
		/// that property's value, and the child's attributes are then read from the shadow property
		/// there. A null result makes the caller build attributes from the registry instead.
		/// </summary>
		private Attribute[] GetShadowPropertyAttributes(object connection, string parentPropertyName, string propertyName)
		{
			if (!string.IsNullOrEmpty(parentPropertyName))
			{
				connection = GetInstance(connection, parentPropertyName);
			}
			ShadowProperty shadowProperty = GetShadowProperty(connection, propertyName);
			if (shadowProperty != null)
			{
				return shadowProperty.Attributes.Cast<Attribute>().ToArray();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Shows visibility as an expandable row with no text of its own. The rows are ordered as
	/// Hidden then ToggleItem.
	/// </summary>
	internal sealed class VisibilityRootConverter : BaseExpandableConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new string[2] { "Hidden", "ToggleItem" });
		}

		/// <summary>
		/// Rebuilds the value from the edited sub-values. The casts throw if the dictionary holds
		/// other types under those keys.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			ExpressionInfo hidden = (ExpressionInfo)propertyValues["Hidden"];
			string toggleItem = (string)propertyValues["ToggleItem"];
			return new DesignVisibility(hidden, toggleItem);
		}
	}
	/// <summary>
	/// Shows a page break as an expandable row with no text, ordered as BreakLocation, Disabled and
	/// ResetPageNumber.
	/// </summary>
	internal sealed class PageBreakRootConverter : BaseExpandableConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new string[3] { "BreakLocation", "Disabled", "ResetPageNumber" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			ExpressionInfo disabled = (ExpressionInfo)propertyValues["Disabled"];
			ExpressionInfo resetPageNumber = (ExpressionInfo)propertyValues["ResetPageNumber"];
			// BreakLocation is parsed from the stored value's ToString, so either an enum value or
			// its name string is accepted. A missing entry throws.
			BreakLocation breakLocation = (BreakLocation)Enum.Parse(typeof(BreakLocation), propertyValues["BreakLocation"].ToString());
			return new PageBreak
			{
				Disabled = disabled,
				BreakLocation = breakLocation,
				ResetPageNumber = resetPageNumber
			};
		}
	}
	/// <summary>
	/// Supplies only the display label for an action, chosen by its action type. Unlisted types get
	/// the None label, and any non-Action value gets the literal "(Action)" whatever the
	/// destination type.
	/// </summary>
	internal sealed class ActionRootConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is GrapeCity.ActiveReports.PageReportModel.Action action)
			{
				return DesignAction.GetActionType(action) switch
				{
					DesignActionType.Bookmark => CommonResources.ActionRootConverter_Bookmark, 
					DesignActionType.Drillthrough => CommonResources.ActionRootConverter_Drillthrough, 
					DesignActionType.Slice => CommonResources.ActionRootConverter_Slice, 
					DesignActionType.Hyperlink => CommonResources.ActionRootConverter_Hyperlink, 
					DesignActionType.ApplyParameters => CommonResources.ActionRootConverter_ApplyParameters, 
					_ => CommonResources.ActionRootConverter_None, 
				};
			}
			return "(Action)";
		}
	}
}
