/*
 * Four property groups, propChp (0, the default) through propDop (3), valued by position.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum PROPTYPE {
		propChp,
		propPap,
		propSep,
		propDop
	}
}
