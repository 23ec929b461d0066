/*
 * Stores a list of doubles with a parallel flag array marking which entries are dates held as OLE
 * Automation values. Values come from a double array, a DateTime array, or text, which is either
 * XML handled by the Item base or a semicolon-separated list where each entry is tried as a number
 * and then as a date. ToString writes the same list back with dates formatted as dates, which lets
 * the nested converter turn the array into design-time text or into a constructor call taking that
 * text. Changes made through the indexer and SetIsDateTime call NotifyOnAnyPropertyChange.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.ComponentModel;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
	#region Class DoubleArray : Item

	/// <summary>
	/// For internal use only
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.DoubleArrayEditor, " + 
		"SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
    public sealed class DoubleArray : Item
	{
		/// <summary>
		/// Public instance properties not marked GraphXmlNonSerializable, gathered once and given
		/// to the base XML serializer.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties;

		static DoubleArray()
		{
			AllProperties =
				typeof(DoubleArray).
					GetProperties(BindingFlags.Instance | BindingFlags.Public).
					Where(p => p.GetCustomAttribute(typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		private DoubleArray() : base()
		{
		}

		// no dirty state tracking
		protected override bool IsDirty
		{
			get
			{
				// Always reports clean, so value edits never mark the array as modified.
				return false;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(double[] data)
			: base()
		{
			innerData = data;
			// One flag per value, all false because every entry is a plain number.
			isDateTime = new bool[innerData.Length];
			for (int i = 0; i < isDateTime.Length; i++)
			{
				isDateTime[i] = false;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(DateTime[] data)
			: base()
		{
			innerData = new double[data.Length];
			isDateTime = new bool[innerData.Length];
			for (int i = 0; i < isDateTime.Length; i++)
			{
				// Dates are stored as OLE Automation doubles and flagged so ToString prints them
				// as dates again.
				innerData[i] = ((DateTime)data[i]).ToOADate();
				isDateTime[i] = true;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(double[] data, bool[] isDateTime)
			: base()
		{
			innerData = data;
			// Both arrays are kept as given; they must be the same length because the indexer,
			// IsDateTime and ToString index them in step.
			this.isDateTime = isDateTime;
		}

		private void SetupFromString(string data, IFormatProvider culture)
		{
			// Blank or whitespace-only text yields an empty array rather than one failed entry.
			if (data.Trim().Length == 0)
			{
				innerData = new double[0];
				isDateTime = new bool[0];
				return;
			}
			// Each entry is tried as a number, then as a date: in invariant culture "1.5; 2" gives
			// 1.5 and 2, since double.Parse allows the leading space. An entry that neither parser
			// accepts makes DateTime.Parse throw FormatException out of the constructor.
			string[] str = data.Split(';');
			int n = str.Length;
			innerData = new double[n];
			isDateTime = new bool[n];
			for (int i = 0; i < str.Length; i++)
			{
				try
				{
					innerData[i] = double.Parse(str[i], culture);
					isDateTime[i] = false;
				}
				catch (FormatException)
				{
					innerData[i] = DateTime.Parse(str[i], culture).ToOADate();
					isDateTime[i] = true;
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(string data, IFormatProvider culture)
		{
			SetupFromString(data, culture);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(string data)
		{
			try
			{
				// The text is tried as XML first; only an XmlException switches to the semicolon
				// list in invariant culture.
				SetupFromXml(data, null);
			}
			catch (XmlException)
			{
				SetupFromString(data, CultureInfo.InvariantCulture);
			}
		}

		private void SetupFromXml(string xml, GraphXmlSerializationContext context)
		{
			FromXml(xml, context);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DoubleArray(string xml, GraphXmlSerializationContext context)
			: this()
		{
			SetupFromXml(xml, context);
		}

		#region Clone

		/// <summary>
		/// For internal use only
		/// </summary>
		public override object Clone()
		{
			DoubleArray clone = (DoubleArray)base.Clone();
			// Both arrays are copied so that editing the clone leaves the source unchanged.
			clone.innerData = (double[])innerData.Clone();
			clone.isDateTime = (bool[])isDateTime.Clone();
			return clone;
		}

		#endregion

		#region Members

		/// <summary>
		/// For internal use only
		/// </summary>
		public double this[int i]
		{
			get
			{
				return innerData[i];
			}
			set
			{
				innerData[i] = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public bool IsDateTime(int index)
		{
			return isDateTime[index];
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public void SetIsDateTime(int index, bool value)
		{
			isDateTime[index] = value;
			NotifyOnAnyPropertyChange(value);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public int Length
		{
			get
			{
				return innerData.Length;
			}
		}

		/// <summary>
		/// Internal so code in this assembly can reach the values directly, without the indexer and
		/// its notification.
		/// </summary>
		internal double[] innerData;
		private bool[] isDateTime;

		/// <summary>
		/// For internal use only
		/// </summary>
		public string ToString(IFormatProvider culture)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < innerData.Length; i++)
			{
				double val = innerData[i];
				if (sb.Length > 0)
				{
					sb.Append("; ");
				}
				if (isDateTime[i])
				{
					// Dates are printed with the given culture, so reading the text back needs the
					// same culture.
					sb.Append(DateTime.FromOADate(val).ToString(culture));
				}
				else
				{
					sb.Append(val.ToString(culture));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public override string ToString()
		{
			return ToString(CultureInfo.CurrentCulture);
		}

		#endregion

		#region Converter

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		public class Converter : TypeConverter
		{
			/// <summary>
			/// For internal use only
			/// </summary>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (value == null)
				{
					return string.Empty;
				}
				MethodInfo m = value.GetType().GetMethod("ToString", 
					new Type[] { typeof(CultureInfo) });
				if (destinationType == typeof(string))
				{
					// String conversion ignores the culture argument and always uses invariant
					// culture, matching ConvertFrom.
					return m.Invoke(value, new object[] { CultureInfo.InvariantCulture });
				}
				if (destinationType == typeof(InstanceDescriptor))
				{
					// Generated code calls the (string, IFormatProvider) constructor with text
					// formatted in the designer's culture and a null provider, which double.Parse
					// and DateTime.Parse treat as the current culture.
					object str = m.Invoke(value, new object[] { culture });
					return new InstanceDescriptor(typeof(DoubleArray).GetConstructor(
						new Type[] { typeof(string), typeof(IFormatProvider) }),
						new object[] { str, null }
						);
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			/// <summary>
			/// For internal use only
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				string str = value as string;
				if (str != null)
				{
					return new DoubleArray(str, CultureInfo.InvariantCulture);
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// For internal use only
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// For internal use only
			/// </summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}
		}
		#endregion
	}

	#endregion
}
