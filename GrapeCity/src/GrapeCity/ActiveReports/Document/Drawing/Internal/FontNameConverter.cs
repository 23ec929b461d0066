using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Document.Drawing.Internal
{
	/// <summary>
	/// Provides a type converter to convert object names to and from various representations.
	/// </summary>
	public sealed class FontNameConverter : TypeConverter
	{
		/// <summary>
		/// Filled on the first GetStandardValues call; families installed later are not listed by
		/// this converter instance.
		/// </summary>
		private StandardValuesCollection values;

		/// <summary>
		/// Returns whether this converter can convert an object of one type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">Describes the type.</param>
		/// <param name="sourceType"></param>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that represents the context.</param>
		/// <param name="culture">Cultural information.</param>
		/// <param name="value">The object being converted</param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				return MatchFontName((string)value, context);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Returns a collection of standard values for the data type this type converter is designed for when provided with a format context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment that this converter is being invoked from.</param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (values == null)
			{
				var fonts = FontFamily.Families;

				// Keyed by the lowercase invariant name, so families differing only in case
				// collapse to one entry, and the last one enumerated wins.
				var fontsTable = new Hashtable();
				foreach (FontFamily t in fonts)
				{
					var fontName = t.Name;
					fontsTable[fontName.ToLower(CultureInfo.InvariantCulture)] = fontName;
				}

				var names = new object[fontsTable.Values.Count];
				fontsTable.Values.CopyTo(names, 0);
				// Comparer.Default compares strings with the current culture, so the list order
				// can vary by culture.
				System.Array.Sort(names, Comparer.Default);

				values = new StandardValuesCollection(names);
			}

			return values;
		}

		/// <summary>
		/// Returns whether the collection of standard values returned from GetStandardValues() is an exclusive list of possible values, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment that this converter is being invoked from.</param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Not exclusive: a typed name that is not in the list is accepted, and MatchFontName
			// returns it unchanged.
			return false;
		}

		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that specifies the format context.</param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// An exact case-insensitive match wins at once. Otherwise the shortest name starting with
		/// the input wins, and on a tie the later one in sort order, because of &lt;=. Example:
		/// "ari" against "Arial" and "Arial Black" gives "Arial". An empty input gives the shortest
		/// font name, because every name starts with "".
		/// </summary>
		private string MatchFontName(string name, ITypeDescriptorContext context)
		{
			string match = null;
			var e = GetStandardValues(context).GetEnumerator();
			while (e.MoveNext())
			{
				var fontName = e.Current.ToString();
				if (fontName.Equals(name, System.StringComparison.InvariantCultureIgnoreCase))
				{
					return e.Current.ToString();
				}
				if (fontName.StartsWith(name, System.StringComparison.InvariantCultureIgnoreCase))
				{
					if (match == null || fontName.Length <= match.Length)
					{
						match = e.Current.ToString();
					}
				}
			}
			if (match == null)
			{
				match = name;
			}
			return match;
		}
	}
}
