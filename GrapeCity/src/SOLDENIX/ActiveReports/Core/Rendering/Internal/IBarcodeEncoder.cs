/*
 * Encodes a string into a ZXing BitMatrix, with or without a dictionary of EncodeHintType hints.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using ZXing;
	using ZXing.Common;

	internal interface IBarcodeEncoder
	{
		BitMatrix encode(string contents);
		BitMatrix encode(string contents, IDictionary<EncodeHintType, object> hints);
	}
}
