using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>
	/// Provides support for convert to and from a CultureInfo type.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CultureStringConverter : TypeConverter
	{
	  private static Dictionary<string, CultureInfo> _niceNames;
	  private const string Default = "(default, inherit)";

    static CultureStringConverter()
    {
      // The culture map is built once per AppDomain and then shared, unchanged, by every instance.
      InitNiceNames();
    }

    /// <summary>
		/// Creates the instance.
		/// </summary>
		public CultureStringConverter()
		{
		}

	  private static void InitNiceNames()
	  {
	    //just look up a sentinel to make sure this only gets created once.
	    if (_niceNames != null) return;
	    _niceNames = new Dictionary<string, CultureInfo>();
	    // The "(default, inherit)" entry maps to null, so choosing it clears the culture, and null
	    // prints back as this same text.
	    _niceNames.Add(Default, null);
	    // Cultures are added in order of English name; Add throws if two specific cultures share
	    // an English name.
	    foreach (var culture in GetSortedSpecificCultures())
	      _niceNames.Add(culture.EnglishName, culture);
	  }

	  private static IEnumerable<CultureInfo> GetSortedSpecificCultures()
	  {
	    var temp = new SortedList<string, CultureInfo>();
      foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
      {
        // The invariant culture is skipped, so it can never be chosen or parsed from text.
        if (culture.IsNeutralCulture || culture.LCID == CultureInfo.InvariantCulture.LCID)
          continue;
        temp.Add(culture.EnglishName, culture);
      }
	    return temp.Values;
	  }

    /// <summary>
    /// Determines whether this converter can convert an object in the given source type to the native type of the converter (CultureInfo).
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

    /// <summary>
    /// Determines whether this converter can convert the object to the specified type.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

    /// <summary>
    /// Converts the given object to the type of this converter (CultureInfo), using the specified context and culture information.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object val)
		{
			var aValue = val as string;
		  // Text is matched exactly against English names; unknown or empty text returns null, the
		  // same as the default entry.
		  if (!string.IsNullOrEmpty(aValue) && _niceNames.TryGetValue(aValue, out var returnValue))
		  {
		    // Neutral cultures are rejected with a localized message, although the map is built
		    // from specific cultures only.
		    if (returnValue != null && returnValue.IsNeutralCulture)
		      throw new NotSupportedException(CommonResources.ERROR_INVALID_CULTURE);
		    return returnValue;
		  }
		  return null;
		}

    /// <summary>
    /// Converts the given value object to the specified type, using the specified context and culture information.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
		  if (value == null && destinationType == typeof(string))
				return Default;
			if (value != null)
			{
				if (destinationType == typeof(string) && value is CultureInfo)
				{
					var cultureInfo = (CultureInfo)value;
					return cultureInfo.EnglishName;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

    /// <summary>
    /// Returns whether this object supports a standard set of values that can be picked from a list.
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns an System.Collections.ICollection object containing a standard set of valid values for data type CultureInfo.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The values are CultureInfo objects plus null, in map order, and ConvertTo turns each
			// into its English name for display.
			return new StandardValuesCollection(_niceNames.Values);
		}

		/// <summary>
		/// Returns whether the collection of standard values returned from System.ComponentModel.TypeConverter.GetStandardValues() is an exclusive list.
		/// </summary>

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so only listed cultures or the default entry can be chosen in the grid.
			return true;
		}
	}
}
