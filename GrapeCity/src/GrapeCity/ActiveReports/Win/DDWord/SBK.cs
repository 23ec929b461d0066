/*
 * Five members valued by position, sbkNon (0, the default) through sbkPg (4).
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum SBK {
		sbkNon,
		sbkCol,
		sbkEvn,
		sbkOdd,
		sbkPg
	}
}
