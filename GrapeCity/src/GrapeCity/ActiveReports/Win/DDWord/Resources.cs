namespace GrapeCity.ActiveReports.Win.DDWord {
	/// <summary>
	/// The RTF decoder's error messages (declared nowhere in the tree; written from RtfDecoder, which
	/// appends the result code to each).
	/// </summary>
	internal static class Resources {
		internal static string UnknownRtfFontIndex {
			get { return "The RTF text refers to a font that its font table does not hold: "; }
		}

		internal static string RtfParseError {
			get { return "The RTF text could not be read: "; }
		}
	}
}
