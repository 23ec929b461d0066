/*
 * Holds the Data Matrix barcode settings (ECC mode, both symbol sizes, encoding mode,
 * structured-append header values and text code page) and converts them to and from a
 * comma-separated Name=Value string. The string constructor parses that string straight into the
 * fields. ToString writes only the settings that differ from the constructor defaults, so an
 * all-default instance becomes an empty string. Each public setter ignores an assignment of the
 * current value, checks ranges where it needs to and then calls the base NotifyChangeValue. Clone
 * rebuilds an instance through those setters.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace GrapeCity.ActiveReports.BarCodes
{
	/// <summary>
	/// Provides options for <see cref="BarCodeType">BarCodeType.DataMatrix</see> barcodes.
	/// </summary>
	public class DataMatrixOptions : BarCodeOptionsBase
	{
		/// <summary>
		/// Each name is both the key searched for when parsing and the key written by ToString, so
		/// changing one changes the string format in both directions.
		/// </summary>
		internal const string EccModePropertyName = "EccMode";
		internal const string Ecc200SymbolSizePropertyName = "Ecc200SymbolSize";
		internal const string Ecc200EncodingModePropertyName = "Ecc200EncodingMode";
		internal const string Ecc000_140SymbolSizePropertyName = "Ecc000_140SymbolSize";
		internal const string StructuredAppendPropertyName = "StructuredAppend";
		internal const string StructureNumberPropertyName = "StructureNumber";
		internal const string FileIdentifierPropertyName = "FileIdentifier";
		internal const string EncodingPropertyName = "EncodingCodePage";

		/// <summary>
		/// Backing fields. Their constructor values are the defaults that ToString leaves out of
		/// the string.
		/// </summary>
		private DataMatrixEccMode _eccMode;
		private DataMatrixEcc200SymbolSize _ecc200SymbolSize;
		private DataMatrixEcc200EncodingMode _ecc200EncodingMode;
		private DataMatrixEcc000_140SymbolSize _ecc000_140SymbolSize;
		private bool _structuredAppend;
		private int _structureNumber;
		private byte _fileIdentifier;

		internal const char FUNC1 = '\u2000';
		internal const char Macro05 = '\u2004';
		internal const char Macro06 = '\u2005';

		private System.Text.Encoding _encoding;

		/// <summary>
		/// Constructs a new <see cref="DataMatrixOptions" />.
		/// </summary>
		public DataMatrixOptions()
		{
			// These defaults must match the all-default test in ToString. If they did not, default
			// values would be written out or non-default values dropped.
			_eccMode = DataMatrixEccMode.ECC200;
			_ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
			_ecc200EncodingMode = DataMatrixEcc200EncodingMode.Auto;
			_ecc000_140SymbolSize = DataMatrixEcc000_140SymbolSize.Auto;
			_structuredAppend = false;
			_structureNumber = 0;
			_fileIdentifier = 0;
			_encoding = DEFAULT_ENCODING;
		}

		/// <summary>
		/// Constructs a new <see cref="DataMatrixOptions" />.
		/// </summary>
		/// <param name="str">A optional string that specifies the <see cref="BarCodeType">BarCodeType.DataMatrix</see> options.</param>
		public DataMatrixOptions(string? str) : this()
		{
			// Null or empty input leaves every field at its default.
			if (string.IsNullOrEmpty(str))
				return;

			// Splitting on ',' keeps the space that ToString writes after each comma. The IndexOf
			// search below accepts that space because it finds a name anywhere in the part.
			foreach (var part in str!.Split(','))
			{
				// Each part is checked against all eight names, not only the first match. The
				// value starts one character after the name, which skips the separator. Example:
				// for the part " StructureNumber=3", pos is 1, and Substring(1 + 15 + 1) gives
				// "3".
				int pos;
				// Values go straight into the fields, so the setter range checks (StructureNumber
				// 0 to 15, FileIdentifier not 255) and change notification do not run here. A
				// malformed value makes Enum.Parse, bool.Parse, int.Parse or byte.Parse throw.
				if ((pos = part.IndexOf(EccModePropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_eccMode = (DataMatrixEccMode)Enum.Parse(typeof(DataMatrixEccMode), part.Substring(pos + EccModePropertyName.Length + 1), true);
				if ((pos = part.IndexOf(Ecc200SymbolSizePropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_ecc200SymbolSize = (DataMatrixEcc200SymbolSize)Enum.Parse(typeof(DataMatrixEcc200SymbolSize), part.Substring(pos + Ecc200SymbolSizePropertyName.Length + 1), true);
				if ((pos = part.IndexOf(Ecc200EncodingModePropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_ecc200EncodingMode = (DataMatrixEcc200EncodingMode)Enum.Parse(typeof(DataMatrixEcc200EncodingMode), part.Substring(pos + Ecc200EncodingModePropertyName.Length + 1), true);
				if ((pos = part.IndexOf(Ecc000_140SymbolSizePropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_ecc000_140SymbolSize = (DataMatrixEcc000_140SymbolSize)Enum.Parse(typeof(DataMatrixEcc000_140SymbolSize), part.Substring(pos + Ecc000_140SymbolSizePropertyName.Length + 1), true);
				if ((pos = part.IndexOf(StructuredAppendPropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_structuredAppend = bool.Parse(part.Substring(pos + StructuredAppendPropertyName.Length + 1));
				if ((pos = part.IndexOf(StructureNumberPropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_structureNumber = int.Parse(part.Substring(pos + StructureNumberPropertyName.Length + 1));
				if ((pos = part.IndexOf(FileIdentifierPropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_fileIdentifier = byte.Parse(part.Substring(pos + FileIdentifierPropertyName.Length + 1));
				// The code page number becomes an Encoding. GetEncoding throws for a code page the
				// runtime does not support.
				if ((pos = part.IndexOf(EncodingPropertyName, System.StringComparison.OrdinalIgnoreCase)) >= 0)
					_encoding = System.Text.Encoding.GetEncoding(int.Parse(part.Substring(pos + EncodingPropertyName.Length + 1)));
			}
		}

		/// <summary>
		/// Gets the string that specifies the BarCodeType.DataMatrix options.
		/// </summary>
		public override string ToString()
		{
			// All defaults give an empty string. This check also keeps Remove(0, 2) below from
			// running on an empty builder, which would throw.
			if (_eccMode == DataMatrixEccMode.ECC200 && _ecc200SymbolSize == DataMatrixEcc200SymbolSize.SquareAuto
				&& _ecc200EncodingMode == DataMatrixEcc200EncodingMode.Auto && _ecc000_140SymbolSize == DataMatrixEcc000_140SymbolSize.Auto
				&& _structuredAppend == false && _structureNumber == 0 && _fileIdentifier == 0 && _encoding.CodePage == DEFAULT_ENCODING.CodePage)
				return string.Empty;

			// Each non-default setting adds ", Name=Value", using the enum name or the numeric
			// code page. Example: StructuredAppend true and StructureNumber 3 build ",
			// StructuredAppend=True, StructureNumber=3".
			var rets = new StringBuilder();
			if (_eccMode != DataMatrixEccMode.ECC200)
				rets.AppendFormat(", {0}={1}", EccModePropertyName, _eccMode);
			if (_ecc200SymbolSize != DataMatrixEcc200SymbolSize.SquareAuto)
				rets.AppendFormat(", {0}={1}", Ecc200SymbolSizePropertyName, _ecc200SymbolSize);
			if (_ecc200EncodingMode != DataMatrixEcc200EncodingMode.Auto)
				rets.AppendFormat(", {0}={1}", Ecc200EncodingModePropertyName, _ecc200EncodingMode);
			if (_ecc000_140SymbolSize != DataMatrixEcc000_140SymbolSize.Auto)
				rets.AppendFormat(", {0}={1}", Ecc000_140SymbolSizePropertyName, _ecc000_140SymbolSize);
			if (_structuredAppend)
				rets.AppendFormat(", {0}={1}", StructuredAppendPropertyName, _structuredAppend);
			if (_structureNumber != 0)
				rets.AppendFormat(", {0}={1}", StructureNumberPropertyName, _structureNumber);
			if (_fileIdentifier != 0)
				rets.AppendFormat(", {0}={1}", FileIdentifierPropertyName, _fileIdentifier);
			if (_encoding.CodePage != DEFAULT_ENCODING.CodePage)
				rets.AppendFormat(", {0}={1}", EncodingPropertyName, _encoding.CodePage);

			// Drops the leading ", ". At least one entry exists at this point, so the builder
			// holds at least two characters. A result such as "StructuredAppend=True,
			// StructureNumber=3" parses back through the string constructor.
			rets.Remove(0, 2);
			return rets.ToString();
		}

		/// <summary>
		/// Specifies the mode to calculate the error correction code.
		/// <para>Set <see cref="DataMatrixEccMode">DataMatrixEccMode.ECC200</see> to conform to ISO/IEC 16022.</para>
		/// <para>Set <see cref="DataMatrixEccMode">DataMatrixEccMode.ECC000_140</see> to use the older ECC000-140 error checking.</para>
		/// </summary>
		[DefaultValue(DataMatrixEccMode.ECC200)]
		[NotifyParentProperty(true)]
		public DataMatrixEccMode EccMode
		{
			get => _eccMode;
			set
			{
				// Assigning the current value returns early, so NotifyChangeValue runs only on a
				// real change. The other setters follow the same pattern.
				if (_eccMode == value)
					return;
				_eccMode = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the matrix code size (≥ISO/IEC 16022) of the ECC200 when <see cref="EccMode" /> is <see cref="DataMatrixEccMode">DataMatrixEccMode.ECC200</see>.
		/// </summary>
		[DefaultValue(DataMatrixEcc200SymbolSize.SquareAuto)]
		[NotifyParentProperty(true)]
		public DataMatrixEcc200SymbolSize Ecc200SymbolSize
		{
			get => _ecc200SymbolSize;
			set
			{
				if (_ecc200SymbolSize == value)
					return;
				_ecc200SymbolSize = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the encoding mode when <see cref="EccMode" /> is <see cref="DataMatrixEccMode">DataMatrixEccMode.ECC200</see>.
		/// </summary>
		[DefaultValue(DataMatrixEcc200EncodingMode.Auto)]
		[NotifyParentProperty(true)]
		public DataMatrixEcc200EncodingMode Ecc200EncodingMode
		{
			get => _ecc200EncodingMode;
			set
			{
				if (_ecc200EncodingMode == value)
					return;
				_ecc200EncodingMode = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the matrix code size of the ECC000-140 when <see cref="EccMode" /> is <see cref="DataMatrixEccMode">DataMatrixEccMode.ECC000-140</see>.
		/// </summary>
		[DefaultValue(DataMatrixEcc000_140SymbolSize.Auto)]
		[NotifyParentProperty(true)]
		public DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize
		{
			get => _ecc000_140SymbolSize;
			set
			{
				if (_ecc000_140SymbolSize == value)
					return;
				_ecc000_140SymbolSize = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the creation of codes linked in multiple.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool StructuredAppend
		{
			get => _structuredAppend;
			set
			{
				if (_structuredAppend == value)
					return;
				_structuredAppend = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the value set in the structure-append header.
		/// </summary>
		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		public int StructureNumber
		{
			get => _structureNumber;
			set
			{
				// The equality check comes first, so assigning the current value again skips
				// validation. A new value outside 0 to 15 throws a BarCodeException.
				if (_structureNumber == value)
					return;
				if (value < 0 || value > 15)
					throw new BarCodeException(BarCodeException.ErrorCodes.DataMatrixStructureNumber);
				_structureNumber = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the value when using a file identifier.
		/// </summary>
		[DefaultValue((byte)0)]
		[NotifyParentProperty(true)]
		public byte FileIdentifier
		{
			get => _fileIdentifier;
			set
			{
				if (_fileIdentifier == value)
					return;
				// Only 0xFF is rejected. Every other byte value, including 0, is accepted.
				if (value == 0xFF)
					throw new BarCodeException(BarCodeException.ErrorCodes.DataMatrixFileIdentifier);
				_fileIdentifier = value;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Specifies the code page of the text encoding scheme. If unspecified, UTF8 (CodePage=65001) is used.
		/// </summary>
		[DefaultValue(65001)]
		[NotifyParentProperty(true)]
		public int EncodingCodePage
		{
			get => _encoding.CodePage;
			set
			{
				// The comparison is by code page number, not by Encoding instance. If GetEncoding
				// throws for an unsupported code page, the old encoding stays in place.
				if (_encoding.CodePage == value)
					return;
				_encoding = System.Text.Encoding.GetEncoding(value);
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Internal Encoding-object view of the same field that EncodingCodePage exposes, hidden
		/// from designers and serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		internal System.Text.Encoding Encoding
		{
			get => _encoding;
			set
			{
				// Null counts as no change when the current encoding already has the default code
				// page; otherwise null resets to DEFAULT_ENCODING. An encoding with the current
				// code page is ignored.
				if (value == null && _encoding.CodePage == DEFAULT_ENCODING.CodePage
					|| value != null && _encoding.CodePage == value.CodePage)
					return;
				_encoding = value ?? DEFAULT_ENCODING;
				NotifyChangeValue();
			}
		}

		/// <summary>
		/// Creates a copy of this <see cref="DataMatrixOptions" />.
		/// </summary>
		public override object Clone()
		{
			// The initializer runs the public setters on a fresh default instance. Values equal to
			// the defaults return early; other values go through the same validation and
			// notification as any assignment.
			return new DataMatrixOptions
			{
				Ecc000_140SymbolSize = Ecc000_140SymbolSize,
				Ecc200EncodingMode = Ecc200EncodingMode,
				Ecc200SymbolSize = Ecc200SymbolSize,
				EccMode = EccMode,
				FileIdentifier = FileIdentifier,
				StructureNumber = StructureNumber,
				StructuredAppend = StructuredAppend,
				EncodingCodePage = EncodingCodePage
			};
		}
	}
}
