using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.PropertyEditors;
using GrapeCity.ActiveReports.Design.Resources;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;
using GrapeCity.ActiveReports.Design.ViewerProvider;

#nullable restore

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	#region BackgroundImageRootConverter

	internal sealed class BackgroundImageRootConverter : BaseExpandableConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string stringValue)
			{
				string strValue = stringValue.Trim();
				BackgroundImageValueExpressionInfoConverter imageConv = new BackgroundImageValueExpressionInfoConverter();
				ExpressionInfo backgroundRepeat = (ExpressionInfo)imageConv.ConvertFrom(context, culture, strValue);
				// Without a ReportItem instance there is no existing style to copy, so only the
				// value expression is set.
				if (context == null || context.Instance == null ||
					!(context.Instance is ReportItem))
					return new BackgroundImageDesigner(backgroundRepeat);

				// The source, MIME type and repeat setting are kept from the item's current
				// background image, and only the value comes from the typed text.
				var imageSource = ((ReportItem)context.Instance).Style.BackgroundImage;
				return new BackgroundImageDesigner(
					imageSource.Source,
					(ExpressionInfo)imageConv.ConvertFrom(context, culture, strValue),
                    imageSource.MIMEType,
					imageSource.BackgroundRepeat);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is BackgroundImageDesigner)
				{
					BackgroundImageDesigner b = (BackgroundImageDesigner)value;
					BackgroundImageValueExpressionInfoConverter imageConv = new BackgroundImageValueExpressionInfoConverter();
					return imageConv.ConvertTo(context, culture, b.Value, typeof(string));
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
            return GetProperties(context, value, attributes, "Source", "Value", "MIMEType", "BackgroundRepeat");
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
            // The expanded Value entry can already hold a whole BackgroundImageDesigner; in that
            // case it is returned as it is and the other entries are ignored.
            if (propertyValues["Value"] is BackgroundImageDesigner)
				return propertyValues["Value"];

			return new BackgroundImageDesigner((ImageSource)propertyValues["Source"],
                        (ExpressionInfo)propertyValues["Value"],
                        (ExpressionInfo)propertyValues["MIMEType"],
                        (ExpressionInfo)propertyValues["BackgroundRepeat"]);
        }
    }

	#endregion BackgroundImageRootConverter

	#region RoundingRadiusRootConverter

	/// <summary>
	/// Represents a RoundingRadius type converter.
	/// </summary>
	internal sealed class RoundingRadiusRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Converts the specified value into RoundingRadius.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">object</param>
		/// <returns>DesignRoundingRadius</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{

                string strValue = ((string)value).Trim();
				// This tests the untrimmed value, so whitespace-only input is not treated as
				// empty; it goes on to the list parse below.
				if (string.IsNullOrEmpty((string)value))
					return new DesignRoundingRadius(DesignerDefaults.DefaultRoundingRadius);

				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
                var values = GetValuesFromList(strValue, culture);
                int valuesCount = values.Length;

				LengthExpressionInfoConverter lengthConv = new LengthExpressionInfoConverter();

				// A single value sets only the default radius and leaves the four corners to
				// DesignRoundingRadius.
				if (valuesCount == 1)
				{
					return new DesignRoundingRadius(lengthConv.ConvertFrom(context, culture, values[0], false) as ExpressionInfo);
				}
				else if (valuesCount < 6)
				{
					ExpressionInfo[] roundingRadii = new ExpressionInfo[5];

					for (int i = 0; i < 5; i++)
					{
						string value1 = i > valuesCount - 1 ? (string)DesignerDefaults.RoundingRadius : values[i];
						// Only the first slot (the default radius) must be non-empty; the corner
						// slots may be empty.
						roundingRadii[i] = lengthConv.ConvertFrom(context, culture, value1, i != 0) as ExpressionInfo;
					}
					return new DesignRoundingRadius(roundingRadii[0], roundingRadii[1], roundingRadii[2], roundingRadii[3], roundingRadii[4]);
				}
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts DesignRoundingRadius into the specified value.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value to convert</param>
		/// <param name="destinationType">destination type</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (!(value is DesignRoundingRadius designRoundingRadius))
					return String.Empty;

				if (culture == null)
					culture = CultureInfo.CurrentUICulture;

				string separator = culture.TextInfo.ListSeparator + " ";
				LengthExpressionInfoConverter lengthConv = new LengthExpressionInfoConverter();

				//Return only the default radius if all corner values are empty
				if (DesignerHelpers.IsEmptyExpression(designRoundingRadius.TopLeft)
					&& DesignerHelpers.IsEmptyExpression(designRoundingRadius.TopRight)
					&& DesignerHelpers.IsEmptyExpression(designRoundingRadius.BottomLeft)
					&& DesignerHelpers.IsEmptyExpression(designRoundingRadius.BottomRight))
				{
					return lengthConv.ConvertTo(context, culture, designRoundingRadius.Default, typeof(string));
				}

				// Five values are written in the same order ConvertFrom reads them, so the text
				// round-trips.
				StringBuilder sb = new StringBuilder(50);
				sb.Append(lengthConv.ConvertTo(context, culture, designRoundingRadius.Default, typeof(string)));
				sb.Append(separator);
				sb.Append(lengthConv.ConvertTo(context, culture, designRoundingRadius.TopLeft, typeof(string)));
				sb.Append(separator);
				sb.Append(lengthConv.ConvertTo(context, culture, designRoundingRadius.TopRight, typeof(string)));
				sb.Append(separator);
				sb.Append(lengthConv.ConvertTo(context, culture, designRoundingRadius.BottomLeft, typeof(string)));
				sb.Append(separator);
				sb.Append(lengthConv.ConvertTo(context, culture, designRoundingRadius.BottomRight, typeof(string)));

				return sb.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="value">The value.</param>
		/// <param name="attributes">Attributes</param>
		/// <returns>Properties</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, "Default", "TopLeft", "TopRight", "BottomLeft", "BottomRight");
		}

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="propertyValues">dictionary</param>
		/// <returns>DesignRoundingRadius</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new DesignRoundingRadius((ExpressionInfo)propertyValues["Default"],
				(ExpressionInfo)propertyValues["TopLeft"],
				(ExpressionInfo)propertyValues["TopRight"],
				(ExpressionInfo)propertyValues["BottomLeft"],
				(ExpressionInfo)propertyValues["BottomRight"]);
		}
	}

	#endregion RoundingRadiusRootConverter

	#region UserSortRootConverter

	/// <summary>
	/// Represents a UserSort type converter.
	/// </summary>
	internal sealed class UserSortRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return "";
		}

		/// <summary>
		/// Creates an instance of the type that this System.ComponentModel.TypeConverter is
		/// associated with, using the specified context, given a set of property values for
		/// the object.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="propertyValues">dictionary</param>
		/// <returns>DesignUserSort</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			ExpressionInfo sortExpression = (ExpressionInfo)propertyValues["SortExpression"];
			string sortExpressionScope = (string)propertyValues["SortExpressionScope"];
			string sortTarget = (string)propertyValues["SortTarget"];
			return new DesignUserSort(sortExpression, sortExpressionScope, sortTarget);
		}

		/// <summary>
		/// GetProperties() of a sort.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <param name="attributes"></param>
		/// <returns>Properties</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, "SortExpression", "SortExpressionScope", "SortTarget");
		}
	}

	#endregion UserSortRootConverter

	#region LinkToChildConverter

	/// <summary>
	/// Provides the list of LinkToChild values of a Report Item. 
	/// </summary>
	internal sealed class LinkToChildConverter : StringConverter
	{
		/// <summary>
		/// Gets whether the value supports standard sets of values.
		/// </summary>
		/// <param name="context">Context</param>
		/// <returns>This always returns <b>true</b>.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns a collection of standard values for LinkToChild
		/// property.
		/// </summary>
		/// <param name="context">Context</param>
		/// <returns>The standard values.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] tempArray;
			// Lists the names of the container's own report items; any other instance gets a
			// single empty choice.
			if (context.Instance is PageReportModel.Container)
			{
				PageReportModel.Container ci = (PageReportModel.Container)context.Instance;
				tempArray = new string[ci.ReportItems.Count];
				int i = 0;
				foreach (ReportItem r in ci.ReportItems)
				{
					tempArray[i++] = r.Name;
				}
			}
			else
			{
				tempArray = new string[] { "" };
			}
			return new StandardValuesCollection(tempArray);
		}
	}

	#endregion LinkToChildConverter

	#region NullableIntegerConverter

	/// <summary>
	/// Converter for a nullable integer. 
	/// </summary>
	internal sealed class NullableIntegerConverter : Int32Converter
	{
		/// <summary>
		/// Converter properties
		/// </summary>
		/// <param name="context">The context of the converter.</param>
		/// <param name="culture">The culture of the converter.</param>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Empty text means no value and gives null. Text that is not a whole number, does not
			// fit in an Int32, or is negative is rejected with the same message, and a non-string
			// value is rejected as well.
			if (value is string)
			{
				string temp = (string)value;
				if (string.IsNullOrEmpty(temp))
					return null;

				int number = 0;
				try
				{
					number = Convert.ToInt32(temp);
				}
				catch (FormatException)
				{
					throw new ArgumentException(CommonResources.InvalidNullableInteger);
				}
				catch (OverflowException)
				{
					throw new ArgumentException(CommonResources.InvalidNullableInteger);
				}

				if (number < 0)
					throw new ArgumentException(CommonResources.InvalidNullableInteger);

				return number;
			}
			throw new ArgumentException(CommonResources.InvalidNullableInteger);
		}
	}

	#endregion NullableIntegerConverter

	#region NullableEnumConverter

	/// <summary>
	/// Represents a NullableEnumConverter.
	/// </summary>
	internal sealed class NullableEnumConverter : EnumConverter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">The enum type used by this converter</param>
		public NullableEnumConverter(Type type) :
			base(type)
		{
		}

		/// <summary>
		/// Converts the value into a string.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <param name="destinationType">Destination value</param>
		/// <returns>Nullable enum</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{

			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);

			// if the value is an enum
			if (value is Enum)
			{
				int val = (int)value;
				//if -1 means null
				if (val == -1)
					return string.Empty;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	#endregion NullableEnumConverter

	#region AngleExpressionInfoConverter

	/// <summary>
	/// Provides functionality to convert a string, that represents an angle value, to the object
	/// that is appropriate for this value.
	/// </summary>
	internal sealed class AngleExpressionInfoConverter : ExpressionInfoConverterBase
	{
		#region Private Fields

		StandardValuesCollection _standardValues;

		#endregion

		#region Implementation of new methods

		/// <summary>
		/// Provides a list of standard type values. Includes 0, 90, 180, 270.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <returns>StandardValuesCollection</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The standard angle list is built on first use and then reused for every later call
			// on this converter instance.
			if (_standardValues == null)
			{
				float[] angles = { 0, 90, 180, 270 };
				_standardValues = new StandardValuesCollection(angles);
			}

			return _standardValues;
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list
		/// using the specified type descriptor information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <returns><see langword="true"/> if <see cref="GetStandardValues"/> should be called to find a common set of values
		/// the object supports; otherwise, <see langword="false"/>.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		#endregion Implementation of new methods

		#region Overrides

		/// <summary>
		/// Converts the value into ExpressionInfo.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Vallue</param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, false);
		}

		/// <summary>
		/// canBeEmpty lets an empty expression through without validation; the public ConvertFrom
		/// passes false, so an empty angle must still pass the evaluator check.
		/// </summary>
		internal object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool canBeEmpty)
		{
			if (!(value is string))
				return base.ConvertFrom(context, culture, value);

			var expression = ExpressionInfo.FromString(value as string);
			// With no context, or with no evaluator service, the expression is returned
			// unvalidated, so the designer can only check angles when it supplies both.
			if (context == null)
				return expression;
			if (DesignerHelpers.IsEmptyExpression(expression) && canBeEmpty)
				return expression;

			var exprEval =
				DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as
					IExpressionEvaluatorService;
			if (exprEval == null)
				return expression;
			if (!exprEval.IsValid(expression))
				throw new ArgumentException(CommonResources.InvalidExpressionFormat);

			// Non-constant expressions are kept as they are; only constants are evaluated and
			// normalised to a float expression.
			if (!expression.IsConstant)
				return expression;

			// The evaluated constant goes through the same separator swap as lengths, so "45,5"
			// under a comma-decimal culture is stored as the float expression "45.5".
			var stringValue = ((string)exprEval.Evaluate(expression)).ToLower(culture);

			var separator = culture.NumberFormat.NumberDecimalSeparator;
			var separatorInvariant = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

			if (separator != separatorInvariant)
				stringValue = stringValue.Replace(separator, separatorInvariant);

			if (float.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float retVal))
				return ExpressionInfo.FromString(retVal.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Float);

			throw new ArgumentException(CommonResources.InvalidExpressionFormat);
		}

		#endregion
	}

	#endregion AngleExpressionInfoConverter

	#region FormatExpressionInfoConverter

	/// <summary>
	/// Provides functionality to convert a string, that represents a format string,
	/// to the object that is appropriate for this value.
	/// </summary>
	internal sealed class FormatExpressionInfoConverter : StringExpressionInfoConverter
	{
		/// <summary>
		/// Converts the value into ExpressionInfo.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>ExpressionInfo</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return base.ConvertFrom(context, culture, value);
		}
	}

	#endregion FormatExpressionInfoConverter

	#region SizeRootConverter

	/// <summary>
	/// Provides functionality to convert the size string representation to DesignSize and
	/// back. 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class SizeRootConverter : BaseExpandableConverter
	{
		#region Overrides

		/// <summary>
		/// Converts the value into DesignSize.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>DesignSize</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The text must hold exactly two list-separated lengths, width then height; any other
			// count throws, and so does a non-string value.
			if (value is string)
			{
				string[] strValues = GetValuesFromList(((string)value).Trim(), culture);
				int numOfParams = strValues.Length;
				LengthConverter lc = new LengthConverter();
				Length[] retVal = new Length[2];

				if (numOfParams == 2)
				{
					for (int iPos = 0; iPos < 2; iPos++)
					{
						string strValue = strValues[iPos];
						retVal[iPos] = (Length)lc.ConvertFrom(context, culture, strValue);
					}
					return new DesignSize(retVal[0], retVal[1]);
				}

				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			throw new ArgumentException(CommonResources.InvalidExpressionLength);
		}

		/// <summary>
		/// Converts DesignSize into the specified value.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value to convert</param>
		/// <param name="destinationType">destination type</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// A PageDesignSize is unwrapped to its inner DesignSize before formatting.
				if (value is PageDesignSize pdSize)
				{
					value = pdSize.Size;
				}
				var designSize = (DesignSize)value;

				if (culture == null)
					culture = CultureInfo.CurrentUICulture;

				// The list separator of the culture joins the parts, the same separator
				// GetValuesFromList splits on when the text is parsed back.
				string separator = culture.TextInfo.ListSeparator + " ";
				var sb = new StringBuilder(15);
				LengthConverter lc = new LengthConverter();
				sb.Append(lc.ConvertTo(context, culture, designSize.Width, typeof(string)));
				sb.Append(separator);
				sb.Append(lc.ConvertTo(context, culture, designSize.Height, typeof(string)));
				return sb.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="value">The value.</param>
		/// <param name="attributes">Attributes</param>
		/// <returns>Properties</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, "Width", "Height");
		}

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="propertyValues">dictionary</param>
		/// <returns>DesignSize</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The local names are swapped, but Width still goes first and Height second to
			// DesignSize, which is the order ConvertFrom uses.
			Length height = (Length)propertyValues["Width"];
			Length width = (Length)propertyValues["Height"];
			return new DesignSize(height, width);
		}

		#endregion Overrides
	}

	#endregion SizeRootConverter

	#region PositionRootConverter

	/// <summary>
	/// Provides functionality to convert the string representation of position to 
	/// the DesignPoint - type, that appropriate to this value, and from type of
	/// DesignPont of DesignPosition or from InstanceDescriptor.
	/// </summary>
	internal sealed class PositionRootConverter : BaseExpandableConverter
	{
		#region Overrides

		/// <summary>
		/// Converts the value into DesignPosition.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>DesignPosition</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The text must hold exactly two lengths, left then top; any other count throws.
			if (value is string)
			{
				string[] strValues = GetValuesFromList(((string)value).Trim(), culture);
				int numOfParams = strValues.Length;
				LengthConverter lc = new LengthConverter();
				Length[] retVal = new Length[2];

				if (numOfParams == 2)
				{
					for (int iPos = 0; iPos < 2; iPos++)
					{
						string strValue = strValues[iPos];
						retVal[iPos] = (Length)lc.ConvertFrom(context, culture, strValue);
					}
					return new DesignPoint(retVal[0], retVal[1]);
				}
				
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			throw new ArgumentException(CommonResources.InvalidExpressionLength);
		}

		/// <summary>
		/// Converts DesignPosition into the specified value.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value to convert</param>
		/// <param name="destinationType">destination type</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				DesignPoint designPoint = (DesignPoint)value;

				if (culture == null)
					culture = CultureInfo.CurrentUICulture;

				string separator = culture.TextInfo.ListSeparator + " ";
				StringBuilder sb = new StringBuilder(15);
				LengthConverter lc = new LengthConverter();
				sb.Append(lc.ConvertTo(context, culture, designPoint.Left, typeof(string)));
				sb.Append(separator);
				sb.Append(lc.ConvertTo(context, culture, designPoint.Top, typeof(string)));
				return sb.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="value">The value.</param>
		/// <param name="attributes">Attributes</param>
		/// <returns>Properties</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, "Left", "Top");
		}

		/// <summary>
		/// Create instance.
		/// </summary>
		/// <param name="context">ITypeDescriptorContext</param>
		/// <param name="propertyValues">dictionary</param>
		/// <returns>DesignPoint</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			Length top = (Length)propertyValues["Top"];
			Length left = (Length)propertyValues["Left"];
			return new DesignPoint(left, top);
		}

		#endregion Overrides
	}

	#endregion PositionRootConverter

	#region NullableLengthConverter

	internal sealed class NullableLengthConverter : LengthConverter
	{
		/// <summary>
		/// Converts the value into Length.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>Length</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, true);
		}

		/// <summary>
		/// Converts the length into the specified value.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Object value</param>
		/// <param name="destinationType">destination type</param>
		/// <returns>converted value</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, true);
		}
	}

	#endregion NullableLengthConverter

	#region AutoLengthConverter

	/// <summary>
	/// Provides functionality to convert a string, that represents an auto - value but without number, to the
	/// object that is appropriate for this value.
	/// </summary>
	internal class AutoLengthConverter : LengthConverter
	{
		#region Overrides

		/// <summary>
		/// Converts the value into DesignLength.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>DesignLength</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// "Auto" in any letter case is stored as Length.Zero, and a zero length, or a page
			// size with zero height, is written back as "Auto".
			if (value is string valueStr && valueStr.Equals("auto", StringComparison.OrdinalIgnoreCase))
				return Length.Zero;
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the DesignLength into the specified value.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value to convert</param>
		/// <param name="destinationType">destination type</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && ((value is PageDesignSize pds && pds.Height == Length.Zero) || value is Length l && l == Length.Zero))
				return "Auto";
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion
	}

	#endregion AutoLengthConverter

	#region LengthConverter

	/// <summary>
	/// Provides functionality to convert a string, that represents a length, to the
	/// object that is appropriate for this value.
	/// </summary>
	internal class LengthConverter : System.ComponentModel.TypeConverter
	{
		#region Overrides

		/// <summary>
		/// Converts the value into DesignLength.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value</param>
		/// <returns>DesignLength</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, false);
		}

		/// <summary>
		/// Converts the DesignLength into the specified value.
		/// </summary>
		/// <param name="context">Type descriptor context</param>
		/// <param name="culture">CultureInfo</param>
		/// <param name="value">Value to convert</param>
		/// <param name="destinationType">destination type</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, false);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// canBeEmpty lets an empty string become Length.Empty instead of an error;
		/// NullableLengthConverter passes true, the plain converters pass false.
		/// </summary>
		protected object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool canBeEmpty)
		{
			if (value is string v)
			{
				if (String.IsNullOrEmpty(v) && canBeEmpty)
					return Length.Empty;

				// The text is lower-cased and the culture decimal separator is swapped for the
				// invariant one before Length parses it, so "2,5cm" under a comma-decimal culture
				// becomes "2.5cm".
				string strValue = v.ToLower(culture);
				var separator = culture.NumberFormat.NumberDecimalSeparator;
				var separatorInvariant = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
				if (separator != separatorInvariant)
					strValue = strValue.Replace(separator, separatorInvariant);

				Length len = new Length(strValue);
				if (len.IsValid)
					return len;
				// A bare number with no unit is not a valid Length, so the unit from a
				// DefaultLengthUnitAttribute on the property is appended and the parse is tried
				// once more; for example "2" with unit "in" becomes "2in".
				DefaultLengthUnitAttribute? a = context?.PropertyDescriptor?.Attributes[typeof(DefaultLengthUnitAttribute)] as DefaultLengthUnitAttribute;
				if (a != null && !string.IsNullOrEmpty(a.DefaultUnit))
				{
					strValue += a.DefaultUnit;
					len = new Length(strValue);
					if (len.IsValid)
						return len;
				}
				throw new ArgumentException(CommonResources.InvalidExpressionLength);
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Valid lengths are always written with the invariant culture, so the text shown uses "."
		/// even where ConvertFrom accepted a culture separator. An undefined length becomes an
		/// empty string only when canBeEmpty is true; otherwise the base converter handles it.
		/// </summary>
		protected object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, bool canBeEmpty)
		{
			if (destinationType == typeof(string) && value is Length l)
			{
				if (l.IsValid)
					return l.ToString(CultureInfo.InvariantCulture);
				if (l.IsUndefined && canBeEmpty)
					return String.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion Overrides
	}

	#endregion LengthConverter

	#region DesignEndPointConverter

	/// <summary>
	/// Provides functionality to convert a DesignEndPoint into different types and vice versa.
	/// </summary>
	internal sealed class DesignEndPointConverter : BaseExpandableConverter
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public DesignEndPointConverter()
		{
		}

		#endregion Constructors

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			if (destType == typeof(string))
				return true;
			return base.CanConvertTo(context, destType);
		}

		/// <summary>
		/// Converts the specified DesignEndPoint into other type.
		/// </summary>
		/// <param name="context">Type descriptor context.</param>
		/// <param name="culture">CultureInfo.</param>
		/// <param name="value">Value that requires to be converted.</param>
		/// <param name="destinationType">Target type.</param>
		/// <returns>Converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var designEndPoint = (DesignEndPoint)value;

				culture ??= CultureInfo.CurrentUICulture;

				string separator = culture.TextInfo.ListSeparator + " ";
				var sb = new StringBuilder(30);

				var lc = new LengthConverter();
				sb.Append(lc.ConvertTo(context, culture, designEndPoint.Horizontal, typeof(string)));
				sb.Append(separator);
				sb.Append(lc.ConvertTo(context, culture, designEndPoint.Vertical, typeof(string)));

				return sb.ToString();
			}

			// Gives designer serialization a call to the DesignEndPoint(Length, Length)
			// constructor.
			if (destinationType == typeof(InstanceDescriptor) && value is DesignEndPoint point)
			{
				ConstructorInfo ctor = typeof(DesignEndPoint).GetConstructor(new Type[] { typeof(Length), typeof(Length) });
				if (ctor != null)
					return new InstanceDescriptor(ctor, new object[] { point.Horizontal, point.Vertical });
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns the property collection of DesignEndPoint.
		/// </summary>
		/// <param name="context">Type descriptor context.</param>
		/// <param name="value">Target value.</param>
		/// <param name="attributes">Attribute value.</param>
		/// <returns>The property collection of DesignEndPoint.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, "Horizontal", "Vertical");
		}

		/// <summary>
		/// Converts the specified string into a DesignEndPoint.
		/// </summary>
		/// <param name="context">Type descriptor context.</param>
		/// <param name="culture">CultureInfo.</param>
		/// <param name="value">Value to convert.</param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The text must hold exactly two lengths, horizontal then vertical.
			if (value is string)
			{
				string[] strValues = GetValuesFromList(((string)value).Trim(), culture);
				int numOfParams = strValues.Length;
				LengthConverter lc = new LengthConverter();
				Length[] retVal = new Length[numOfParams];

				if (numOfParams == 2)
				{
					for (int i = 0; i < numOfParams; i++)
					{
						retVal[i] = (Length)lc.ConvertFrom(context, culture, strValues[i]);
					}
					return new DesignEndPoint(retVal[0], retVal[1]);
				}

				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Creates a new DesignEndPoint from the given property values.
		/// </summary>
		/// <param name="context">Type descriptor context.</param>
		/// <param name="values">Property values.</param>
		/// <returns>Created DesignEndPoint.</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary values)
		{
			// A null dictionary gives null instead of an end point.
			if (values != null)
				return new DesignEndPoint((Length)values["Horizontal"], (Length)values["Vertical"]);
			return null;
		}
	}
	#endregion DesignEndPointConverter
}
