namespace GrapeCity.ActiveReports.Chart
{
	using System;
	using System.Text;
	using System.IO;
	using System.Xml;
	using System.Globalization;
	using System.ComponentModel;
	using System.Reflection;
	using System.Linq;
	using GrapeCity.ActiveReports.Chart.Internal;

	/// <summary>
	/// Double values array.
	/// </summary>
	/// <remarks>
	/// This class implements double array, where double values can be the values of date time represented as values of OADate.
	/// You can use this property to store axis points.
	/// </remarks>
	[Serializable]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.DoubleArrayEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
	[TypeConverter(typeof(Converter))]
	public sealed class DoubleArray : Item
	{
		/// <summary>
		/// Cached once per type, so reflection runs once rather than on every notification pass;
		/// properties marked GraphXmlNonSerializable are left out of the list.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof (DoubleArray).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => Attribute.GetCustomAttribute(p, typeof (GraphXmlNonSerializableAttribute)) == null)
			.ToArray();

		/// <summary>
		/// The context is ignored, so every caller gets the same cached array whatever direction it
		/// serializes in.
		/// </summary>
		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <summary>
		/// Leaves innerData and isDateTime null; only the XML constructor chains here, and it fills
		/// both through FromXml.
		/// </summary>
		private DoubleArray()
		{
		}

		// Overrides dirty property, because it is not used in this object
		protected override bool IsDirty
		{
			// Always false, so this array never reports itself dirty; changes travel through
			// NotifyOnAnyPropertyChange instead.
			get { return false; }
		}

		/// <summary>
		/// Initializes a new instance of double array.
		/// </summary>
		/// <remarks>
		/// Initializes a new instance of double array.
		/// </remarks>
		/// <example>
		/// <para>This example shows how to initialize a new instance of double array.</para>
		/// <code>DoubleArray array = new DoubleArray(new double[] {0, 0, 1, 1, 2, 1, 3, 0, 4, 0});</code>
		/// </example>
		/// <param name="data">initializes doube array</param>
		public DoubleArray(double[] data)
		{
			// The caller's array is kept, not copied, so later writes to it show through this
			// instance. A null data throws on the next line.
			this.innerData = data;
			// One flag per value; the two arrays must stay the same length because ToString
			// indexes both with the same i.
			this.isDateTime = new bool[innerData.Length];

			for (int i = 0; i < isDateTime.Length; i++)
				isDateTime[i] = false;
		}

		/// <summary>
		/// Initializes a new instance of double array from dateTime array.
		/// </summary>
		/// <param name="data">values array</param>
		/// <example>
		/// <para>This example shows how to initialize a new instance of double array from dateTime array.</para>
		/// <code>//create array to initialize
		///DateTime[] dates = new DateTime[]{new DateTime(2006, 10, 5), new DateTime(2006, 10, 7)};
		/// //create array
		///DoubleArray array = new DoubleArray(dates);</code>
		/// <code lang="VB">'create array to initialize
		///Dim dates As DateTime() = New DateTime() {New DateTime(2006, 10, 5), New DateTime(2006, 10, 7)}
		/// 'create array
		///Dim array As New DoubleArray(dates)</code>
		/// </example>
		public DoubleArray(DateTime[] data)
		{
			// Dates are stored as OLE Automation numbers, for example midnight on a day is a whole
			// number and noon adds 0.5.
			innerData = new double[data.Length];
			isDateTime = new bool[innerData.Length];

			for (int i = 0; i < isDateTime.Length; i++)
			{
				innerData[i] = data[i].ToOADate();
				isDateTime[i] = true;
			}
		}

		///<summary>
		/// Initializes a new instance of double array.
		///</summary>
		/// <remarks>
		/// Initializes a new instance of double array.
		/// </remarks>
		/// <param name="data">values array</param>
		/// <param name="isDateTime">is dateTime array</param>
		/// <example>The following example shows how to initialize a new instance of double array passing double value
		/// and boolean to specify if value is dateTime type, which is set by default.<br/>
		///<code>// The method defining whether the value is dateTime type or not
		///bool  isDateTime(object value)
		///{
		///	return value is DateTime;
		///}
		/// //create array to initialize
		///DateTime[] dates = new DateTime[]{new DateTime(2006, 10, 5), new DateTime(2006, 10, 7)};
		/// // function Y -
		///double[] yValues = new double[]{0, 90};
		///boolean[] ifDate = new boolean[dates.Length];
		/// //fill instance of boolean array
		/// for(int i= 0; i < ifDate.Length; i++ )
		/// {
		///		ifDate[i] = IsDateTime(dates[i]);
		///} 
		///if(isDateTime(dates[0]))
		///
		///     // Converts DateTime to double representation
		///     yValues[0] = dates[0].ToOADate();
		///}
		///if(isDateTime(dates[1]))
		///{
		///     // Converts DateTime to double representation
		///     yValues[1] = dates[1].ToOADate();
		///}
		///
		/// //create an instance of double array and initialize it
		/// DoubleArray array = new DoubleArray(yValues, ifDate);
		///
		/// // series is the instance of the currently selected series in a chart
		/// series.XValues = array;
		///</code>
		///<code lang="VB">' The method defining if the value is dateTime type or not
		///Function IsDateTime(ByVal value As Object) As Boolean
		///Return TypeOf value Is DateTime
		///End Function
		///
		/// 'create array to initialize
		///Dim dates As DateTime() = New DateTime() {New DateTime(2006, 10, 5), New DateTime(2006, 10, 7)}
		/// ' function Y -
		///Dim yValues As Double() = New Double() {0, 90}
		///Dim ifDate As Boolean() = New Boolean(dates.Length - 1) {}
		/// 'fill instance of boolean array
		///For i As Integer = 0 To ifDate.Length - 1
		///    ifDate(i) = IsDateTime(dates(i))
		///Next i
		///
		///If IsDateTime(dates(0)) Then
		///
		///    ' Converts DateTime to double representation
		///    yValues(0) = dates(0).ToOADate()
		///End If
		///
		///If IsDateTime(dates(1)) Then
		///
		///   ' Converts DateTime to double representation
		///    yValues(1) = dates(1).ToOADate()
		///End If
		///
		/// 'create an instance of double array and initialize it
		///Dim array As New DoubleArray(yValues, ifDate)
		///
		///' series is the instance of the currently selected series in a chart
		/// series.XValues = array</code>
		/// </example>
		public DoubleArray(double[] data, bool[] isDateTime)
		{
			// Both arrays are kept as given with no length check; a flag array shorter than data
			// makes ToString and IsDateTime throw IndexOutOfRangeException.
			this.innerData = data;
			this.isDateTime = isDateTime;
		}

		/// <summary>
		/// Parses a semicolon-separated list in which each entry is either a number or a date in
		/// the given culture.
		/// </summary>
		private void InitStr(string data, IFormatProvider culture)
		{
			// Blank or whitespace-only input gives an empty array instead of one entry that would
			// fail to parse. A null data throws NullReferenceException here.
			if (data.Trim().Length == 0)
			{
				this.innerData = new double[0];
				this.isDateTime = new bool[0];
				return;
			}

			// Entries are split on ';' only and are not trimmed, so "1;;2" gives an empty middle
			// entry that fails both parses.
			string[] values = data.Split(';');
			int len = values.Length;
			this.innerData = new double[len];
			this.isDateTime = new bool[len];

			for (int i = 0; i < len; i++)
			{
				try
				{
					// A number is tried first, so an entry such as "2006" that reads as either
					// stays a plain number.
					this.innerData[i] = Double.Parse(values[i], culture);
					this.isDateTime[i] = false;
				}
				catch (FormatException)
				{
					// A number that fails falls back to a date; an entry that is neither lets
					// DateTime's FormatException reach the caller. OverflowException from the
					// number parse is not caught.
					this.innerData[i] = DateTime.Parse(values[i], culture).ToOADate();
					this.isDateTime[i] = true;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of double array.
		/// </summary>
		/// <param name="data">values</param>
		/// <param name="culture">Provides a method to format the value of an object into a string representation using culture-specific formatting information.</param>
		/// <exception cref="FormatException">The <paramref name="data"/> or <paramref name="culture"/> property is not valid.</exception>
		/// <example>
		/// <para>This example shows how to initialize a new instance of double array from string representation.</para>
		/// <code>DoubleArray array = new DoubleArray("1/1/2006;0.85;10.2;1000", CultureInfo.InvariantCulture);</code>
		/// </example>
		public DoubleArray(string data, IFormatProvider culture)
		{
			// A null culture leaves the choice of format to Double.Parse and DateTime.Parse, which
			// then use the current culture.
			InitStr(data, culture);
		}

		/// <summary>
		/// Initializes a new instance of double array.
		/// </summary>
		///	<remarks>
		/// <para>The specified string can consist of either decimal values or dates in accordance with culture-specific 
		/// formatting information.</para>
		/// </remarks>
		/// <param name="data">values</param>
		/// <exception cref="FormatException">The <paramref name="data"/> or culture property is not valid.</exception>
		/// <example>
		/// <para>This example shows how to initialize a new instance of double array from string representation using current culture.</para>
		/// <code>DoubleArray array = new DoubleArray ("1/1/2006;0.85;10.2;1000");</code>
		/// </example>
		public DoubleArray(string data)
		{
			// XML is tried first; any text that does not load as an XML document is taken as the
			// semicolon list.
			try
			{
				this.InitXml( data, null );
			}
			catch( XmlException )
			{
				// The list fallback reads with the current culture, as documented above.
				this.InitStr( data, CultureInfo.CurrentCulture );
			}
		}

		private void InitXml( string xml, GraphXmlSerializationContext context )
		{
			// The first child of the loaded document is handed to FromXml, so an XML declaration
			// in the text would be that first child instead of the element.
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader( xml ) );

			// With no context given, a FromXml context is made over this document.
			this.FromXml( doc.FirstChild, context ?? new GraphXmlSerializationContext(
				GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false ) );
		}

		/// <summary>
		/// Chains to the private constructor so the arrays stay unset until FromXml fills them.
		/// </summary>
		public DoubleArray( string xml, GraphXmlSerializationContext context ) : this()
		{
			this.InitXml( xml, context );
		}

		/// <summary>
		/// Creates a copy of the DoubleArray.
		/// </summary>
		/// <example>
		/// <para>The following example demonstrates how to create a copy of double array.</para>
		/// <code>DataPointsCollection dataPoints = (DataPointsCollection)srs.Points.Clone();
		///for(int i = 0; i < srs.Points.Count; i++)
		///
		/// // You need to refer to srs.Points[i].YValues and create a new instance,
		/// // because cloning dataPoints collection will not clone
		///  // DoubleArray of YValues.
		///{
		///dataPoints[i].YValues = new DoubleArray(srs.Points[i].YValues.innerData);
		///}</code>
		///<code lang="VB">'The following example demonstrates how to create a copy of double array.
		/// Dim dataPoints As DataPointsCollection = DirectCast(srs.Points.Clone(), DataPointsCollection)
		/// For i As Integer = 0 To srs.Points.Count - 1
		///
		/// ' You need to refer to srs.Points[i].YValues and create a new instance,
		/// 'because cloning dataPoints collection will not clone
		/// ' DoubleArray of YValues.
		///    dataPoints(i).YValues = New DoubleArray(srs.Points(i).YValues.innerData)
		///Next i</code>
		/// </example>
		public override object Clone()
		{
			// The base clone is followed by copying both arrays, so the copy and the source do not
			// share value or flag storage.
			DoubleArray array = (DoubleArray)base.Clone();

			array.innerData = (double[])this.innerData.Clone();
			array.isDateTime = (bool[])this.isDateTime.Clone();

			return array;
		}

		// The array of values
		internal double[] innerData;
		/// <summary>
		/// Parallel to innerData: true marks an entry that ToString prints as a date.
		/// </summary>
		private bool[] isDateTime;

		/// <summary>
		/// Gets or sets double value at the specified zero-based index.
		/// </summary>
		/// <remarks>
		/// Gets or sets double value at the specified zero-based index.
		/// </remarks>
		/// <param name="i">index of the double value</param>
		/// <returns>double value at the specified zero-based index</returns>
		/// <example>
		/// <para>This example shows how to initialize a value at the specified zero-based index.</para>
		/// <code>array[2] = 10.1;</code>
		/// </example>
		public double this[int i]
		{
			// The raw double is returned, with no conversion even when the entry is flagged as a
			// date.
			get { return this.innerData[i]; }
			set
			{
				// Only the value changes; the date flag at this index stays as it was.
				this.innerData[i] = value;
				this.NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Specified whether the value is date
		/// </summary>
		/// <param name="index">index</param>
		/// <returns>whether the value is date</returns>
		public bool IsDateTime(int index)
		{
			// Indexes the flag array directly, so an index past its end throws even when innerData
			// is longer.
			return this.isDateTime[index];
		}

		/// <summary>
		/// Sets whether the value is date
		/// </summary>
		public void SetIsDateTime(int index, bool value)
		{
			// Writing the flag sends the same change notification as writing a value.
			this.isDateTime[index] = value;
			this.NotifyOnAnyPropertyChange( value );
		}

		/// <summary>
		/// Gets the number of elements actually contained in the double array.
		/// </summary>
		/// <remarks>
		/// Gets the number of elements actually contained in the double array.
		/// </remarks>
		/// <returns>the number of elements actually contained in the double array.</returns>
		/// <example>
		/// <para>This example shows how to determine the number of elements actually contained in the double array.</para>
		/// <code>int number = array.Length</code>
		/// </example>
		public int Length
		{
			// The count comes from the values array only; the flag array is assumed to match.
			get { return this.innerData.Length; }
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation using the specified culture-specific format information.
		/// </summary>
		/// <remarks>
		/// Converts the value of this instance to its equivalent string representation using the specified culture-specific format information.
		/// </remarks>
		/// <example>
		/// <para>This example shows how to convert the value of this instance to its equivalent string representation using custom provider.</para>
		/// <code> // provider to return CurrencyInfo for the "es-ES" culture.
		///public class CurrencyProvider: IFormatProvider, ICustomFormatter
		///{
		///
		///    public object GetFormat(Type formatType)
		///    {
		///        if (formatType == typeof(ICustomFormatter)) 
		///        return this;
		///        return null;
		///    }
		///
		///    public string Format(string format, Object obj, IFormatProvider provider)
		///    {
		///        double value;
		///        CultureInfo culture = CultureInfo.CreateSpecificCulture("es-ES");
		///        // If value is string, parse it
		///        if (multiplierObj is string)
		///        {
		///            try
		///            {
		///                value = double.Parse(multiplierObj);
		///            }
		///            catch (FormatException e)
		///            {
		///                return e.ToString();
		///            }
		///        }
		///        else
		///        {
		///            // Else try to convert it
		///            try
		///            {
		///                value = (double)arg;
		///            }
		///            catch (InvalidCastException e)
		///            {
		///                return e.ToString();
		///            }
		///        }
		///        return value.ToString("C", culture);
		///    }
		///} 
		///DoubleArray doubleArray = new DoubleArray (new double[] {0, 0, 1, 1, 2, 1, 3, 0, 4, 0});
		///CurrencyProvider currencyProv = new CurrencyProvider();
		///string custom = doubleArray.ToString(currencyProv);</code>
		///<code lang="VB">' Provider to return CurrencyInfo for the es-ES culture.
		///Public Class CurrencyProvider
		///    Implements IFormatProvider, ICustomFormatter
		///    Public Function GetFormat(ByVal formatType As Type) As Object Implements IFormatProvider.GetFormat
		///        If formatType Is GetType(ICustomFormatter) Then
		///            Return Me
		///        End If
		///        Return Nothing
		///    End Function 'GetFormat
		///
		///    Public Function Format(ByVal format As String, ByVal obj As [Object], ByVal provider As IFormatProvider) _
		///        As String Implements ICustomFormatter.Format
		///        Dim value As Double
		///        Dim culture As CultureInfo = CultureInfo.CreateSpecificCulture("es-ES")
		///        ' If value is string, parse it
		///        If multiplierObj Is GetType(String) Then
		///            Try
		///                value = [Double].Parse((multiplierObj))
		///            Catch e As FormatException
		///                Return e.ToString()
		///            End Try
		///        Else
		///            ' Else try to convert it
		///            Try
		///                value = CDbl(arg)
		///            Catch e As InvalidCastException
		///                Return e.ToString()
		///            End Try
		///        End If
		///        Return value.ToString("C", culture)
		///
		///    End Function 'Format
		///End Class 'CurrencyProvider
		/// 
		///Dim doubleArray As New DoubleArray(New Double() {0, 0, 1, 1, 2, 1, 3, 0, 4, 0})
		///Dim currencyProv As New CurrencyProvider
		///Dim custom As String = doubleArray.ToString(currencyProv)</code>
		/// </example>
		/// <param name="culture">culture-specific format information</param>
		/// <returns>the string representation of this instance</returns>
		/// <exception cref="FormatException">Missing or invalid format specification.</exception>
		public string ToString(IFormatProvider culture)
		{
			// Values are joined with a separator from the resource table, not a literal, so
			// InitStr can read the result back only when that separator is ';'.
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < this.innerData.Length; i++)
			{
				double value = this.innerData[i];
				if (builder.Length > 0)
				{
					builder.Append(ResourceStringTable.GetResourceString(20661));
				}
				// Dates are written in the culture's default date and time pattern, so the time of
				// day is kept along with the date.
				if (this.isDateTime[i] == false)
				{
					builder.Append(value.ToString(culture));
				}
				else
				{
					builder.Append(DateTime.FromOADate(value).ToString(culture));
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <example>
		/// <para>This example shows how to convert the value of this instance to its equivalent string representation.</para>
		/// <code>string str = array.ToString ();</code>
		/// </example>
		/// <returns>the string representation of this instance</returns>
		public override string ToString()
		{
			// Display text follows the current culture; designer text uses the converter, which
			// always passes the invariant culture.
			return this.ToString(CultureInfo.CurrentCulture);
		}

		#region Converter class

		/// <summary>
		/// DoubleArray type converter
		/// </summary>
		/// <remarks>
		/// DoubleArray type converter
		/// </remarks>
		[System.ComponentModel.Browsable(false)]
		public class Converter: TypeConverter
		{
			#region public interface

			/// <summary>
			/// Returns whether this converter can convert an object of the given type to the type of this converter. 
			/// </summary>
			/// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"></see> that represents the context of a type.Can be <see langword="null"></see>. </param>
			/// <param name="destinationType">A <see cref="System.Type"></see> that represents the type you want to convert to.</param>
			/// <returns><see langword="true"></see> if this converter can perform the conversion; otherwise, <see langword="false"></see>. </returns>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// The InstanceDescriptor conversion lets the forms designer write this value into
				// generated code as a constructor call.
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;

				return base.CanConvertTo (context, destinationType);
			}

			/// <summary>
			/// Returns whether this converter can convert an object of the given type to the type of this converter.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that represents the context of a type. Can be null.</param>
			/// <param name="sourceType">The <see cref="T:System.Type"></see> that represents the type you want to convert from.</param>
			/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;

				return base.CanConvertFrom (context, sourceType);
			}

			/// <summary>
			/// Converts the given object to the type of this converter, using the specified context and culture information.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context. </param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"></see> to use as the current culture.</param>
			/// <param name="value">The <see cref="T:System.Object"></see> to convert.</param>
			/// <param name="destinationType">The <see cref="T:System.Type"></see> to convert the value parameter to.</param>
			/// <returns>An <see cref="T:System.Object"></see> that represents the converted value.</returns>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (value != null)
				{
					// Looked up by reflection on the value's runtime type; a value with no
					// ToString(CultureInfo) gives a null method and the Invoke below throws.
					MethodInfo toString = value.GetType().GetMethod("ToString", new Type[] {typeof(CultureInfo)});

					if (destinationType == typeof(string))
					{
						// String output always uses the invariant culture whatever culture is
						// passed in, so saved text reads back the same on any machine.
						return toString.Invoke(value, new object[]{CultureInfo.InvariantCulture});
					}
					else if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					{
						// The designer text is formatted in the converter's culture, while the
						// string(string, IFormatProvider) constructor it calls reads it with a
						// null provider, that is, in the current culture.
						object properValue = toString.Invoke(value, new object[]{culture});
						return new System.ComponentModel.Design.Serialization.InstanceDescriptor(
							typeof(DoubleArray).GetConstructor(new Type[] {typeof(string), typeof(IFormatProvider)}), new object[] {properValue, null});
					}
				}
				else
				{
					// A null value converts to an empty string for every destination type.
					return string.Empty;
				}
				return base.ConvertTo (context, culture, value, destinationType);
			}


			/// <summary>
			///  Converts the given object to the type of this converter, using the specified context and culture information.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.</param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"></see> to use as the current culture</param>
			/// <param name="value">The <see cref="T:System.Object"></see> to convert. </param>
			/// <returns>An <see cref="T:System.Object"></see> that represents the converted value.</returns>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				// String input is parsed in the invariant culture, the culture ConvertTo writes
				// it in. This always uses the semicolon list and never tries XML.
				if (value is string)
					return new DoubleArray((string)value, CultureInfo.InvariantCulture);
				return base.ConvertFrom (context, culture, value);
			}

			#endregion
		}
		#endregion
	}
}
