/*
 * Names three literal kinds, CDATA, SDATA and PI, valued 0, 1 and 2 by position.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum LiteralType {
		CDATA,
		SDATA,
		PI
	}
}
