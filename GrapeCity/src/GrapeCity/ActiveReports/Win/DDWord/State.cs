/*
 * Eleven states, Initial (0, the default) through Eof (10), including tag, attribute, text and
 * CDATA states.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum State {
		Initial,
		Markup,
		EndTag,
		Attr,
		AttrValue,
		Text,
		PartialTag,
		AutoClose,
		CData,
		PartialText,
		Eof
	}
}
