namespace GrapeCity.ActiveReports.Export.Xml.Section
{
    ///<summary>
    /// Specifies how text hidden by overflow is handled on export.
    ///</summary>
    public enum PreserveHiddenText
    {
        ///<summary>
        /// Hidden text is handled automatically.
        ///</summary>
        Auto,

        ///<summary>
        /// Hidden text is not preserved.
        ///</summary>
        False,

        ///<summary>
        /// Hidden text is preserved.
        ///</summary>
        True
    }
}
