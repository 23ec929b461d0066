namespace GrapeCity.ActiveReports.Core.Export.Word
{
	using System.IO;

	/// <summary>
	/// Provides access to the font data in embedding mode.
	/// </summary>
	public interface IFontData
	{
		/// <summary>
		/// Opens the <see cref="Stream"/> with the font data.
		/// </summary>
		/// <returns>
		/// Generated <see cref="Stream"/> object.
		/// </returns>
		Stream OpenStream();

		/// <summary>
		/// The mime type of the encoded (eot) font file if it has not the default one.
		/// This property can be left null if an encoded stream has the default mime type - application/vnd.ms-fontobject.
		/// </summary>
		string MimeType { get; }
	}
}
