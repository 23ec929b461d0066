using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
	/// <summary>
	/// The barcode error level.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ErrorLevel
	{
		/// <summary>
		/// Low error level.
		/// </summary>
		L = 1,

		/// <summary>
		/// Middle error level.
		/// </summary>
		M = 0,

		/// <summary>
		/// High error level.
		/// </summary>
		Q = 3,

		/// <summary>
		/// Highest error level.
		/// </summary>
		H = 2
	}

	/// <summary>
	/// The Micro QR error level.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum MicroQRErrorLevel
	{
		/// <summary>
		/// Automatically detect error level.
		/// </summary>
		None = -1,

		/// <summary>
		/// Low error level.
		/// </summary>
		L = 1,

		/// <summary>
		/// Middle error level.
		/// </summary>
		M = 0,

		/// <summary>
		/// Highest error level.
		/// </summary>
		Q = 3
	}

	/// <summary>
	/// The Micro QR code mask.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum MicroQRMask
	{
		/// <summary>
		/// Automatically detect mask.
		/// </summary>
		Auto = -1,

		/// <summary>
		/// Mask symbol character from (0, 0).
		/// </summary>
		Mask00 = 0,

		/// <summary>
		/// Mask symbol character from (0, 1).
		/// </summary>
		Mask01 = 1,

		/// <summary>
		/// Mask symbol character from (1, 0).
		/// </summary>
		Mask10 = 2,

		/// <summary>
		/// Mask symbol character from (1, 1).
		/// </summary>
		Mask11 = 3,
	}

	/// <summary>
	/// Micro QR Code symbol is in Version 1 through Version 4.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum MicroQRVersion
	{
		/// <summary>
		/// Automatically detect version.
		/// </summary>
		Auto = -1,

		/// <summary>
		/// Version 1.
		/// </summary>
		M1 = 1,

		/// <summary>
		/// Version 2.
		/// </summary>
		M2 = 2,

		/// <summary>
		/// Version 3.
		/// </summary>
		M3 = 3,

		/// <summary>
		/// Version 4.
		/// </summary>
		M4 = 4,
	}

	/// <summary>
	/// Characterizes the content of a valid CLV message.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CompositeType
	{
		/// <summary>
		/// No data
		/// </summary>
		None = 0,

		/// <summary>
		/// CCA
		/// </summary>
		CCA = 1,

		/// <summary>
		/// CCB
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		CCB = 2,
	}

	/// <summary>
	/// Regulates when Text, Numeric Mode, or Byte Compaction will be performed.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum SymbolCompactionMode
	{
		/// <summary>
		/// Automatically choose compaction mode to use the minimum number of
		/// codewords to represent the specified text.
		/// </summary>
		Auto = 0,

		/// <summary>
		/// Forces use of Text Compaction Mode, unless not allowed in Macro mode.
		/// </summary>
		TextCompactionMode = 1,

		/// <summary>
		/// Forces use of Numeric Mode, unless not allowed in Macro mode or insufficient numbers.
		/// </summary>
		NumericCompactionMode = 2,

		/// <summary>
		/// Always use Byte mode(e.g. to represent extended ISO/IEC 8859-1 or 0 - 255 8-bit binary values.
		/// </summary>
		ByteCompactionMode = 3
	}
}
