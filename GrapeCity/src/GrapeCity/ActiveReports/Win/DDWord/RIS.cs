/*
 * Three states valued by position: risNorm (0, the default), risBin (1) and risHex (2).
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum RIS {
		risNorm,
		risBin,
		risHex
	}
}
