namespace com.google.zxing
{

	
	/// <summary> These are a set of hints that you may pass to Writers to specify their behavior.
	/// 
	/// </summary>
	/// <seealso cref="com.google.zxing.EncodeHintType.ERROR_CORRECTION">ERROR_CORRECTION
	/// </seealso>
	/// <seealso cref="com.google.zxing.EncodeHintType.CHARACTER_SET">CHARACTER_SET
	/// </seealso>
	/// <seealso cref="com.google.zxing.EncodeHintType.MICROQRCODE_VERSION">MICROQRCODE_VERSION
	/// </seealso>
	/// <seealso cref="MASK">MASK
	/// </seealso>
	internal enum EncodeHintType
	{
		/// <summary> Specifies what degree of error correction to use, for example in QR Codes.
		/// Type depends on the encoder. For example for QR codes it's type
		/// <see cref="com.google.zxing.qrcode.decoder.ErrorCorrectionLevel">com.google.zxing.qrcode.decoder.ErrorCorrectionLevel</see>.
		/// </summary>
		ERROR_CORRECTION,
		
		/// <summary> Specifies what character encoding to use where applicable (type <see cref="string"/>)</summary>
		CHARACTER_SET,

		/// <summary>Specifies the QR Code and Micro QR Code version (default: not selected)</summary>
		MICROQRCODE_VERSION,

		/// <summary>Specifies the Masking Pattern reference (from 0 to 7)</summary>
		MASK
	}
}
