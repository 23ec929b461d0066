/*
 * Twenty-three numbering styles valued 0 to 22 by position; pncard is 0 and the default, so
 * inserting a member renumbers every later one.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum PnNumberingStyle {
		pncard,
		pndec,
		pnucltr,
		pnucrm,
		pnlcltr,
		pnlcrm,
		pnord,
		pnordt,
		pnchosung,
		pndbnum,
		pndbnumd,
		pndbnumk,
		pndbnuml,
		pndbnumt,
		pndecd,
		pnganada,
		pngbnum,
		pngbnumd,
		pngbnumk,
		pngbnuml,
		pnzodiac,
		pnzodiacd,
		pnzodiacl
	}
}
