/*
 * Lists six keyword kinds, kwdChar (0) through kwdGlobal (5), numbered by declaration order.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum KeywordType {
		kwdChar,
		kwdCharW,
		kwdDest,
		kwdProp,
		kwdSpec,
		kwdGlobal
	}
}
