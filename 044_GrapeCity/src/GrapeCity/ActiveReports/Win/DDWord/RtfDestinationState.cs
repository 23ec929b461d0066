namespace GrapeCity.ActiveReports.Win.DDWord
{
    /// <summary>
    /// ReaderState
    /// </summary>
    internal enum RtfDestinationState
    {
        /// <summary>
        /// rdsNorm
        /// </summary>
        rdsNorm,

        /// <summary>
        /// rdsStyleSheet
        /// </summary>
        rdsStyleSheet,

        /// <summary>
        /// rdsFontTable
        /// </summary>
        rdsFontTable,

        /// <summary>
        /// rdsColorTable
        /// </summary>
        rdsColorTable,

        /// <summary>
        /// rdsPicture
        /// </summary>
        rdsPicture,

        /// <summary>
        /// rdsListTable
        /// </summary>
        rdsListTable,

        /// <summary>
        /// rdsListTableList
        /// </summary>
        rdsListTableList,

        /// <summary>
        /// rdsListTableLevel
        /// </summary>
        rdsListTableLevel,

        /// <summary>
        /// rdsSkip
        /// </summary>
        rdsSkip,

        /// <summary>
        /// rdsPn
        /// </summary>
        rdsPn,

        /// <summary>
        /// rdsPnText
        /// </summary>
        rdsPnText,

        /// <summary>
        /// rdsPnTxtb
        /// </summary>
        rdsPnTxtb,

        /// <summary>
        /// rdsPnTxta
        /// </summary>
        rdsPnTxta,

        /// <summary>
        /// rdsField
        /// </summary>
        rdsField,

        /// <summary>
        /// rdsFieldIntruction
        /// </summary>
        rdsFieldIntruction,

        /// <summary>
        /// rdsFieldResult
        /// </summary>
        rdsFieldResult
    }
}
