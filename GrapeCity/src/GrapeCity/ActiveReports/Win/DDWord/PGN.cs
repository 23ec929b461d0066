/*
 * Five members numbered by position, from pgDec (0, the default) to pgLLtr (4).
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum PGN {
		pgDec,
		pgURom,
		pgLRom,
		pgULtr,
		pgLLtr
	}
}
