using GrapeCity.SharpCells;
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    /// <summary>
    /// Hidden from editors. Boxes an int and converts to and from int implicitly.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class IntegerWrapper : IFormattable
    {
		#region IFormattable Members

		private int _value;

		private IntegerWrapper( int value ) { _value = value; }

		/// <summary>
		/// Converts <see cref="IntegerWrapper"/> to a int.
		/// </summary>
		/// <param name="value"><see cref="IntegerWrapper"/> to convert.</param>
		/// <exception cref="InvalidCastException">value is <b>null</b>.</exception>
		public static implicit operator int(IntegerWrapper value)
		{
			// Converting null to int throws InvalidCastException rather than returning 0.
			if (value==null) 
				throw new InvalidCastException(ResourceStrings.GetString("NullIntegerWrapper"));
			return value._value;
		}

		/// <summary>
		/// Converts <paramref name="value"/> to a <see cref="IntegerWrapper"/>.
		/// </summary>
		/// <returns>A <see cref="IntegerWrapper"/> wrapping <paramref name="value"/></returns>
		public static implicit operator IntegerWrapper( int value )
		{
			return new IntegerWrapper( value );
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			// The format string is ignored; only the provider is applied.
			return _value.ToString( formatProvider );
		}
		#endregion
	}

}
