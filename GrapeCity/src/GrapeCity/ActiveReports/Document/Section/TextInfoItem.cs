using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the Text With Information render canvas item.
	/// </summary>
	public sealed class TextInfoItem : CanvasItem
	{
		private readonly string _outputFormat = string.Empty;
		private readonly object _objValue;
		private readonly int _lcid;
		private readonly int _currencyLcid;

		private const string HiddenTextPrefix = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="TextInfoItem"/> class.
		/// </summary>
		internal TextInfoItem()
			: base(CanvasType.TextInfo)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextInfoItem"/> class.
		/// </summary>
		/// <param name="outputFormat">Format string to output the value.<para>If there is no format string then this constructor should not be used.</para></param>
		/// <param name="value">Value of the text.</param>
		/// <param name="culture">Culture info which should be applied to the text during rendering.</param>
		/// <param name="currencyCulture">Culture info which should be applied to text as currency value during rendering.</param>
		public TextInfoItem(string outputFormat, object value, CultureInfo culture, CultureInfo currencyCulture)
			: this(outputFormat, value, culture == null ? 0 : culture.LCID, currencyCulture == null ? 0 : currencyCulture.LCID)
		{
		}

		private TextInfoItem(string outputFormat, object value, int cultureId, int currencyCultureId)
			: base(CanvasType.TextInfo)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			_outputFormat = outputFormat ?? string.Empty;
			_objValue = value;
			_lcid = cultureId;
			_currencyLcid = currencyCultureId;
		}

		/// <summary>
		/// Output format of the value.
		/// </summary>
		/// <remarks>
		/// See <a href="http://msdn.microsoft.com/en-us/library/dwhawy9k.aspx">Standard numeric format strings</a> for examples.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string OutputFormat
		{
			get { return _outputFormat; }
		}

		#region CanvasItem implementation
		/// <summary>
		/// Gets the value of text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Value
		{
			get
			{
				return _objValue;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int CultureId
		{
			get { return _lcid; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int CurrencyCultureId
		{
			get { return _currencyLcid;}
		}

		/// <summary>
		/// Returns a copy of the <see cref="TextInfoItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new TextInfoItem(_outputFormat, _objValue, _lcid, _currencyLcid);
		}

		/// <summary>
		/// Returns a string representation of this item.
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "TextInfo OutputFormat: {0} Value: {1} Culture: {2} CurrencyCulture: {3}", _outputFormat, _objValue, _lcid, _currencyLcid);
		}
		#endregion CanvasItem implementation

		#region Serialization
		internal static TextInfoItem CreateRead(BinaryReader reader, short fileVersion, int length)
		{
			if (length < 0)
			{
				return CreateReadSafe(reader, fileVersion);
			}

			using(var reader2 = new BinaryReader(new MemoryStream(reader.ReadBytes(length)), Encoding.Unicode))
			{
				return CreateReadSafe(reader2, fileVersion);
			}
		}

		private static TextInfoItem CreateReadSafe(BinaryReader reader, short fileVersion)
		{
			var lcid = reader.ReadInt16();
			var currencyLcid = reader.ReadInt16();
			var outputFormat = reader.ReadString();
			var value = ReadObject(reader);
			return new TextInfoItem(outputFormat, value, lcid, currencyLcid);
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			var stream = new MemoryStream();
			var tempWriter = new BinaryWriter(stream, Encoding.Unicode);
			SaveImpl(tempWriter);
			var cb = stream.ToArray();
			WriteCanvasItemType(writer, CanvasType.TextInfo, cb.Length);
			writer.Write(cb);
		}

		private void SaveImpl(BinaryWriter writer)
		{
			writer.Write((short)_lcid);
			writer.Write((short)_currencyLcid);
			writer.Write(_outputFormat);
			WriteObject(writer, _objValue);
		}
		#endregion Serialization

		/// <summary>
		/// Creates a new <see cref="TextInfoItem"/> if outputFormat, culture or VariantType are specified. Otherwise returns <see langword="null"/>.
		/// </summary>
		/// <param name="outputFormat">Format string used to output value as text.</param>
		/// <param name="value">Value of the text.</param>
		/// <param name="culture">Culture info which should be applied to the text during rendering.</param>
		/// <param name="currencyCulture">Culture info which should be applied to text as currency value during rendering.</param>
		/// <returns><see cref="TextInfoItem"/> object containing the information about the text.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TextInfoItem Create(string outputFormat, object value, CultureInfo culture, CultureInfo currencyCulture)
		{
			if (value == null)
				return null;

			TypeCode typeCode = Convert.GetTypeCode(value);
			if (string.IsNullOrEmpty(outputFormat) ||
				(typeCode == TypeCode.String || typeCode == TypeCode.Empty || typeCode == TypeCode.DBNull || typeCode == TypeCode.Object))
			{
				return null;
			}

			return new TextInfoItem(outputFormat, value, culture, currencyCulture);
		}

		/// <summary>
		/// Read TextInfoItem from DrawTextLink.Link
		/// </summary>
		/// <param name="textOut"></param>
		/// <param name="ver"></param>
		/// <returns></returns>
		public static CanvasItem ReadSafe(DrawTextLink textOut, short ver)
		{
			var link = textOut.Link;

			if (!string.IsNullOrEmpty(link))
			{
				if (link.StartsWith(TextInfoItem.HiddenTextPrefix))  // hidden text
				{
					var prefix = link.Substring(0, HiddenTextPrefix.Length);
					if (!TextInfoItem.HiddenTextPrefix.Equals(prefix))
						return null;
					return TextInfoItem.CreateReadSafe(
						new BinaryReader(new MemoryStream(Convert.FromBase64String(link.Substring(TextInfoItem.HiddenTextPrefix.Length)))), ver);
				}
			}
			return null;
		}

		#region ReadObject/WriteObject

		static object ReadObject(BinaryReader reader)
		{
			var typeCode = (TypeCode)reader.ReadByte();
			switch (typeCode)
			{
				case TypeCode.Boolean:
					return reader.ReadBoolean();
				case TypeCode.Char:
					return reader.ReadChar();
				case TypeCode.SByte:
					return reader.ReadSByte();
				case TypeCode.Byte:
					return reader.ReadByte();
				case TypeCode.Int16:
					return reader.ReadInt16();
				case TypeCode.UInt16:
					return reader.ReadUInt16();
				case TypeCode.Int32:
					return reader.ReadInt32();
				case TypeCode.UInt32:
					return reader.ReadUInt32();
				case TypeCode.Int64:
					return reader.ReadInt64();
				case TypeCode.UInt64:
					return reader.ReadUInt64();
				case TypeCode.Single:
					return reader.ReadSingle();
				case TypeCode.Double:
					return reader.ReadDouble();
				case TypeCode.Decimal:
					return new decimal(new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
				case TypeCode.DateTime:
					return new DateTime(reader.ReadInt64());
				case TypeCode.String:
					return reader.ReadString();
			}
			throw new Exception("Unexpected typecode");
		}

		static void WriteObject(BinaryWriter writer, object value)
		{
			var typeCode = Convert.GetTypeCode(value);
			writer.Write((byte)typeCode);
			switch (typeCode)
			{
				case TypeCode.Boolean:
					writer.Write((bool)value);
					return;
				case TypeCode.Char:
					writer.Write((char)value);
					return;
				case TypeCode.SByte:
					writer.Write((sbyte)value);
					return;
				case TypeCode.Byte:
					writer.Write((byte)value);
					return;
				case TypeCode.Int16:
					writer.Write((short)value);
					return;
				case TypeCode.UInt16:
					writer.Write((ushort)value);
					return;
				case TypeCode.Int32:
					writer.Write((int)value);
					return;
				case TypeCode.UInt32:
					writer.Write((uint)value);
					return;
				case TypeCode.Int64:
					writer.Write((long)value);
					return;
				case TypeCode.UInt64:
					writer.Write((ulong)value);
					return;
				case TypeCode.Single:
					writer.Write((float)value);
					return;
				case TypeCode.Double:
					writer.Write((double)value);
					return;
				case TypeCode.Decimal:
					var bits = Decimal.GetBits((Decimal)value);
					writer.Write(bits[0]);
					writer.Write(bits[1]);
					writer.Write(bits[2]);
					writer.Write(bits[3]);
					return;
				case TypeCode.DateTime:
					writer.Write(((DateTime)value).Ticks);
					return;
				case TypeCode.String:
					writer.Write((string)value);
					return;
			}
			throw new ArgumentException("Not supported type", "value");
		}
		#endregion ReadObject/WriteObject
	}
}
