/*
 * Sixteen states, from rdsNorm (0, the default) to rdsFieldResult (15), covering tables, pictures,
 * lists, numbering text and fields.
 */
namespace GrapeCity.ActiveReports.Win.DDWord {
	internal enum RDS {
		rdsNorm,
		rdsStyleSheet,
		rdsFontTable,
		rdsColorTable,
		rdsPicture,
		rdsListTable,
		rdsListTableList,
		rdsListTableLevel,
		rdsSkip,
		rdsPn,
		rdsPnText,
		rdsPnTxtb,
		rdsPnTxta,
		rdsField,
		rdsFieldIntruction,
		rdsFieldResult
	}
}
