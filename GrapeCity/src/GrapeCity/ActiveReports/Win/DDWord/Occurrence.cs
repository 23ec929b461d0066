/*
 * Four occurrence counts, from Required (0, the default) through OneOrMore (3), in declaration
 * order.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum Occurrence {
		Required,
		Optional,
		ZeroOrMore,
		OneOrMore
	}
}
