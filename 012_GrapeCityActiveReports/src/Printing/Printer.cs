using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.AR.Printing;

namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// ActionArgs for PrintProgress Event
	/// </summary>
	public sealed class PrintProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Page number of page being printed
		/// </summary>
		public int CurrentPage
		{
			get;
			private set;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="PrintProgressEventArgs"/> class.
		/// </summary>
		/// <param name="currentPage">The current page.</param>
		public PrintProgressEventArgs(int currentPage)
		{
			CurrentPage = currentPage;
		}

	}

	/// <summary>
	/// ActionArgs for PrintingThreadError event
	/// </summary>
	public class PrintingThreadErrorEventArgs : EventArgs
	{
		#region Fields (1)
		// <summary>
		// Error thrown by this printer
		// </summary>
		private readonly Exception exception;

		#endregion Fields
		/// <summary>
		/// Initializes a new instance of the <see cref="PrintingThreadErrorEventArgs"/> class.
		/// </summary>
		public PrintingThreadErrorEventArgs(Exception exception)
		{
			this.exception = exception;
		}

		#region Properties (1)
		/// <summary>
		/// Gets the exception.
		/// </summary>
		/// <value>The exception.</value>
		public Exception Exception
		{
			get { return exception; }
		}
		#endregion Properties
	}

	/// <summary>
	/// Type converter for converting Enum.
	/// </summary>
	public class PaperKindResourceEnumConverter : System.ComponentModel.EnumConverter
	{
		#region Fields (4)
		private readonly System.Collections.Generic.Dictionary<System.Globalization.CultureInfo, LookupTable> _lookupTables;
		private readonly System.Resources.ResourceManager _resourceManager;
		#endregion Fields

		#region Constructors (1)
		/// <summary>
		/// Initializes a new instance of the <see cref="PaperKindResourceEnumConverter"/> class.
		/// </summary>
		/// <param name="type">The type of the converter.</param>
		public PaperKindResourceEnumConverter(Type type) :
			base(type)
		{
			_resourceManager = PrintingResources.ResourceManager;
			_lookupTables = new System.Collections.Generic.Dictionary<System.Globalization.CultureInfo, LookupTable>();
		}
		#endregion Constructors
		#region Methods (7)

		// Private Methods (5) 
		private LookupTable GetLookupTable(System.Globalization.CultureInfo culture)
		{
			// A null culture is replaced by the current UI culture, so tables are always keyed by
			// a real culture and never by null.
			if (culture == null)
			{
				culture = System.Globalization.CultureInfo.CurrentUICulture;
			}
			// Each culture's table is built once on first use and then reused; the dictionary is
			// not synchronized, so concurrent first use from several threads is not supported.
			if (!_lookupTables.TryGetValue(culture, out var result))
			{
				result = new LookupTable();
				foreach (object item in GetStandardValues())
				{
					string valueText = GetValueText(culture, item);
					// When two enum values resolve to the same display name, the first one
					// returned by GetStandardValues wins; values with no name are left out and
					// cannot be parsed back.
					if (valueText != null && !result.ContainsKey(valueText))
					{
						result.Add(valueText, item);
					}
				}
				_lookupTables.Add(culture, result);
			}
			return result;
		}

		private string GetValueText(System.Globalization.CultureInfo culture, object value)
		{
			// The culture is not passed on: the display name comes only from the enum member name,
			// so every culture's table holds the same names.
			return PaperSizeNameResolver.ResolvePaperName(value.ToString());
		}

		private object GetValue(System.Globalization.CultureInfo culture, string text)
		{
			// Returns null for unknown text, which ConvertFrom treats as "not found" and hands to
			// the base enum parsing.
			GetLookupTable(culture).TryGetValue(text, out var result);
			return result;
		}

		// Public Methods (2) 

		#region Public methods

		/// <summary>
		/// Converts the given value to the type of this converter.
		/// </summary>
		/// <param name="context"> An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="System.Object"/> to convert.</param>
		/// <returns>
		/// An <see cref="T:System.Object" /> that represents the converted value.
		/// </returns>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Localized paper names are tried first; text that matches no display name falls back
			// to the base parsing of enum member names.
			if (value is string)
				return GetValue(culture, (string)value) ?? base.ConvertFrom(context, culture, value);
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">
		///   <param name="culture"/>A formatter context. This object can be used to get additional information about the environment this converter is being 
		/// called from. This may be null, so you should always check. Also, properties on the context object may also return null.</param>
		/// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="System.Object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="System.Type"/> to convert the value parameter to.</param>
		/// <returns>
		/// An <see cref="T:System.Object" /> that represents the converted value.
		/// </returns>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			// Display names are produced only when both culture and context are supplied;
			// otherwise the base converter returns the plain enum member name.
			if (value != null && destinationType == typeof(string) && (culture != null) && (context != null))
				return GetValueText(culture, value);
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion Public methods
		#endregion Methods

		/// <summary>
		/// Maps a display name to its boxed enum value for one culture.
		/// </summary>
		private sealed class LookupTable : System.Collections.Generic.Dictionary<string, object>
		{

		}
	}
}
