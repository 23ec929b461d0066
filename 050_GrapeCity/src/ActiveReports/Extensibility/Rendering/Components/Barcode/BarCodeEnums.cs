using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode
{
	/// <summary>
	/// Represents BarCode BarCodeStyle values.
	/// </summary>
	public enum BarCodeStyle: short
	{
		/// <summary>
		/// None of the bar code styles are selected.
		/// </summary>
		None = 0,
		/// <summary>
		/// Alphanumeric ANSI 39 bar code.
		/// </summary>
		Ansi39 = 1,
		/// <summary>
		/// Alphanumeric ANSI 39 extended bar code.
		/// </summary>
		Ansi39x = 2,
		/// <summary>
		/// Numeric 2 of 5 Code bar code.
		/// </summary>
		Code_2_of_5 = 3,
		/// <summary>
		/// Numeric Interleaved 2 of 5 bar code.
		/// </summary>
		Code25intlv = 4,
		/// <summary>
		/// Numeric Matrix 2 of 5 bar code.
		/// </summary>
		Matrix_2_of_5 = 5,
		/// <summary>
		/// Alphanumeric Code 39 bar code.
		/// </summary>
		Code39 = 6,
		/// <summary>
		/// Alphanumeric Code 39 extended bar code.
		/// </summary>
		Code39x = 7,
		/// <summary>
		/// Code 128 A bar code.
		/// </summary>
		Code_128_A = 8,
		/// <summary>
		/// Alphanumeric Code 128 bar code.
		/// </summary>
		Code_128_B = 9,
		/// <summary>
		/// Numeric Code 128 bar code.
		/// </summary>
		Code_128_C = 10,
		/// <summary>
		/// Alphanumeric Code 128 extended (mixing numeric and alphanumeric types) bar code.
		/// </summary>
		Code_128auto = 11,
		/// <summary>
		/// Alphanumeric Code 93 bar code.
		/// </summary>
		Code_93 = 12,
		/// <summary>
		/// Alphanumeric Code93 extended bar code.
		/// </summary>
		Code93x = 13,
		/// <summary>
		/// Numeric MSI bar code.
		/// </summary>
		MSI = 14,
		/// <summary>
		/// Numeric Post Net bar code.
		/// </summary>
		PostNet = 15,
		/// <summary>
		/// Alphanumeric Codabar bar code.
		/// </summary>
		Codabar = 16,
		/// <summary>
		/// Numeric EAN 8 bar code.
		/// </summary>
		EAN_8 = 17,
		/// <summary>
		/// Numeric EAN 13 bar code.
		/// </summary>
		EAN_13 = 18,
		/// <summary>
		/// Numeric UPC A bar code.
		/// </summary>
		UPC_A = 19,
		/// <summary>
		/// Numeric UPC E0 bar code.
		/// </summary>
		UPC_E0 = 20,
		/// <summary>
		/// Numeric UPC E1 bar code.
		/// </summary>
		UPC_E1 = 21,
		/// <summary>
		/// Royal Mail RM4SCC bar code.
		/// </summary>
		RM4SCC = 22,
		/// <summary>
		/// Alphanumeric Code 128 EAN 128 bar code.
		/// </summary>
		UCCEAN128 = 23,
		/// <summary>
		/// Alphanumeric QR code.
		/// </summary>
		QRCode = 24,
		/// <summary>
		/// Alphanumeric Code 49 bar code.
		/// </summary>
		Code49 = 25,
		/// <summary>
		/// Alphanumeric Japanese Postal bar code.
		/// </summary>
		JapanesePostal = 26,
		/// <summary>
		/// Pdf417 bar code.
		/// </summary>
		Pdf417 = 27,
		/// <summary>
		/// Alphanumeric EAN 128FNC1 bar code.
		/// </summary>
		EAN128FNC1 = 28,
		/// <summary>
		/// RSS 14 bar code.
		/// </summary>
		RSS14 = 29,
		/// <summary>
		/// RSS14 Truncated bar code.
		/// </summary>
		RSS14Truncated = 30,
		/// <summary>
		/// RSS 14 Stacked bar code.
		/// </summary>
		RSS14Stacked = 31,
		/// <summary>
		/// RSS 14 Stacked Omnidirectional bar code.
		/// </summary>
		RSS14StackedOmnidirectional = 32,
		/// <summary>
		/// RSS Expanded bar code.
		/// </summary>
		RSSExpanded = 33,
		/// <summary>
		/// RSS Expanded Stacked bar code.
		/// </summary>
		RSSExpandedStacked = 34,
		/// <summary>
		/// RSS Limited bar code.
		/// </summary>
		RSSLimited = 35,
		/// <summary>
		/// DataMatrix bar code.
		/// </summary>
		DataMatrix = 36,
		/// <summary>
		/// MicroPDF417 bar code.
		/// </summary>
		MicroPDF417 = 37,
		/// <summary>
		/// MicroQRCode bar code.
		/// </summary>
		MicroQRCode = 38,
		/// <summary>
		/// MaxiCode bar code.
		/// </summary>
		MaxiCode = 39,
		/// <summary>
		/// GS1 QRCode bar code.
		/// </summary>
		GS1QRCode = 40,
		/// <summary>
		/// GS1 DataMatrix bar code.
		/// </summary>
		GS1DataMatrix = 41,
		/// <summary>
		/// Aztec bar code.
		/// </summary>
		Aztec = 42,
		/// <summary>
		/// Alphanumeric IntelligentMail bar code.
		/// </summary>
		IntelligentMail = 64,
		/// <summary>
		/// Alphanumeric ITF14 bar code.
		/// </summary>
		ITF14 = 65,
		/// <summary>
		/// Alphanumeric Code 11 bar code.
		/// </summary>
		Code_11 = 66,
		/// <summary>
		/// Alphanumeric SSCC_18 bar code.
		/// </summary>
		SSCC_18 = 67,
		/// <summary>
		/// Alphanumeric Telepen bar code.
		/// </summary>
		Telepen = 68,
		/// <summary>
		/// Alphanumeric Pharmacode bar code.
		/// </summary>
		Pharmacode = 69,
		/// <summary>
		/// Alphanumeric PZN bar code.
		/// </summary>
		PZN = 70,
		/// <summary>
		/// Alphanumeric HIBCCode128 bar code.
		/// </summary>
		HIBCCode128 = 71,
		/// <summary>
		/// Alphanumeric HIBCCode39 bar code.
		/// </summary>
		HIBCCode39 = 72,
		/// <summary>
		/// Alphanumeric ISBN bar code.
		/// </summary>
		ISBN = 73,
		/// <summary>
		/// Alphanumeric ISSN bar code.
		/// </summary>
		ISSN = 74,
		/// <summary>
		/// Alphanumeric ISMN bar code.
		/// </summary>
		ISMN = 75,
		/// <summary>
		/// Alphanumeric IATA_2_of_5 bar code.
		/// </summary>
		IATA_2_of_5 = 76,
		/// <summary>
		/// Alphanumeric BC412 bar code.
		/// </summary>
		BC412 = 77,
		/// <summary>
		/// Alphanumeric Plessey bar code.
		/// </summary>
		Plessey = 78,
		/// <summary>
		/// Alphanumeric UPUIntelligentMail bar code.
		/// </summary>
		IntelligentMailPackage = 79,
	}

	/// <summary>
	/// Rotation of a barcode rendering.
	/// </summary>
	public enum Rotation
	{
		/// <summary>
		/// No rotation.
		/// </summary>
		None = 0,
		/// <summary>
		/// 90 degrees rotation.
		/// </summary>
		Rotate90Degrees = 0x02,
		/// <summary>
		/// 180 degrees rotation.
		/// </summary>
		Rotate180Degrees = 0x01,
		/// <summary>
		/// 270 degrees rotation.
		/// </summary>
		Rotate270Degrees = 0x03
	}

	/// <summary>
	/// Represents positions of barcode caption.
	/// </summary>
	public enum BarCodeCaptionPosition
	{
		/// <summary>
		/// No caption.
		/// </summary>
		None = 0,
		/// <summary>
		/// Above barcode.
		/// </summary>
		Above = 1,
		/// <summary>
		/// Below barcode.
		/// </summary>
		Below = 2
	}

	/// <summary>
	/// Barcode direction.
	/// </summary>
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum BarCodeDirection
	{
		/// <summary>
		/// Barcode border direction from left to right.
		/// </summary>
		LeftToRight = 0,
		/// <summary>
		/// Barcode border direction from right to left.
		/// </summary>
		RightToLeft = 1,
		/// <summary>
		/// Barcode border direction from top to bottom.
		/// </summary>
		TopToBottom = 2,
		/// <summary>
		/// Barcode border direction from bottom to top.
		/// </summary>
		BottomToTop = 3
	}
}
