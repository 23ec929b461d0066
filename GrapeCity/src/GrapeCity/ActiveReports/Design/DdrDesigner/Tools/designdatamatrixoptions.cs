using System.Runtime.InteropServices;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Structure designed to permit easier transmission of DataMatrix relevant data.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignDataMatrixOptions
	{
		/// <summary>
		/// All eight fields are readonly and are set only by the constructor.
		/// </summary>
		private readonly DataMatrixEccMode _eccMode;
		private readonly DataMatrixEcc200SymbolSize _ecc200SymbolSize;
		private readonly DataMatrixEcc200EncodingMode _ecc200EncodingMode;
		private readonly DataMatrixEcc000_140SymbolSize _ecc000140SymbolSize;
		private readonly bool _structuredAppend;
		private readonly int _structureNumber;
		private readonly byte _fileIdentifier;
		private readonly int _encoding;

		/// <summary>
		/// Initializes a new instance of the DesignDataMatrixOptions class.
		/// </summary>
		/// <param name="ecc000_140SymbolSize">Ecc 000-140 symbol size.</param>
		/// <param name="ecc200EncodingMode">Mode of encoding for DataMatrix Ecc 200.</param>
		/// <param name="ecc200SymbolSize">Size of data-containing region for DataMatrix Ecc 200.</param>
		/// <param name="eccMode">ECC mode for DataMatrix symbol.</param>
		/// <param name="fileIdentifier">File Identifiers when join structure append.</param>
		/// <param name="structureNumber">Symbol order number.</param>
		/// <param name="structuredAppend">True if structure append is enabled, false otherwise.</param>
		/// <param name="encoding">Character encoding.</param>
		public DesignDataMatrixOptions(DataMatrixEcc000_140SymbolSize ecc000_140SymbolSize, DataMatrixEcc200EncodingMode ecc200EncodingMode, DataMatrixEcc200SymbolSize ecc200SymbolSize, DataMatrixEccMode eccMode, byte fileIdentifier, 
			int structureNumber, bool structuredAppend, int encoding)
		{
			// The assignments follow the field order, not the parameter order, so take care when
			// adding a parameter.
			this._eccMode = eccMode;
			this._ecc200SymbolSize = ecc200SymbolSize;
			this._ecc200EncodingMode = ecc200EncodingMode;
			this._ecc000140SymbolSize = ecc000_140SymbolSize;
			// The structured append flag, structure number and file identifier are stored
			// independently; nothing checks that they agree.
			this._structuredAppend = structuredAppend;
			this._structureNumber = structureNumber;
			// A byte holds the file identifier, so callers must keep it within 0 to 255 before the
			// call.
			this._fileIdentifier = fileIdentifier;
			this._encoding = encoding;
		}
		[DescriptionAttribute("Desc_DataMatrix_EccMode")]
		public DataMatrixEccMode EccMode
		{
			get
			{
				return this._eccMode;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_Ecc200SymbolSize")]
		public DataMatrixEcc200SymbolSize Ecc200SymbolSize
		{
			get
			{
				return this._ecc200SymbolSize;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_Ecc200EncodingMode")]
		public DataMatrixEcc200EncodingMode Ecc200EncodingMode
		{
			get
			{
				return this._ecc200EncodingMode;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_Ecc000_140SymbolSize")]
		public DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize
		{
			get
			{
				return this._ecc000140SymbolSize;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_StructuredAppend")]
		public bool StructuredAppend
		{
			get
			{
				return this._structuredAppend;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_StructureNumber")]
		public int StructureNumber
		{
			get
			{
				return this._structureNumber;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_FileIdentifier")]
		public byte FileIdentifier
		{
			get
			{
				return this._fileIdentifier;
			}
		}
		[DescriptionAttribute("Desc_DataMatrix_Encoding")]
		public int Encoding
		{
			get
			{
				return this._encoding;
			}
		}
}
} 
