/*
 * Turns a data value or a value-info object into display text, falling back to the value type
 * captured in the constructor when the caller passes null. _convertDataValue formats through the
 * supplied IStringFormatting and picks that formatter's default number or date format when no
 * format is given. _convertValueInfo hands the work to the value's own _toString.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.Chart._DataValueTypeExtension;

internal class DataValueTextConverter : ITextInfoConverter
{
	private DataValueType dataValueType;

	public DataValueTextConverter(DataValueType dataValueType)
	{
		this.dataValueType = dataValueType;
	}

	public string _convertDataValue(DataValueType value, string format, string locale, IStringFormatting formatting)
	{
		var valueType = value;
		if (valueType == null)
		{
			valueType = this.dataValueType;
		}

		// Without a formatter the raw toString() is returned, or an empty string when both the
		// argument and the stored value are null.
		if (formatting == null)
		{
			if (valueType != null)
			{
				return valueType.toString();
			}
			return "";
		}

		if (format == null)
		{
			if (_isNumber(valueType))
			{
				format = formatting.defaultFormat(DataType.Number, false);
			}
			else if (_isDate(valueType))
			{
				format = formatting.defaultFormat(DataType.Date, false);
			}
		}
		return formatting.format(format, valueType, locale);
	}

	public string _convertValueInfo(IValue value, string format, string locale, IStringFormatting formatting)
	{
		var valueInfo = value;
		if (valueInfo == null)
		{
			valueInfo = new _DataValueInfo(this.dataValueType, formatting);
		}
		return valueInfo._toString(format, locale);
	}
}
