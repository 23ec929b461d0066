namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Holds the master code and the child code of master content code.
    /// </summary>
    public struct MasterContentCode
    {
        /// <summary>
        /// Immutable pair; default(MasterContentCode) holds null for both codes.
        /// </summary>
        private readonly string _childCode;
        private readonly string _masterCode;

        /// <summary>
        /// Returns a new instance of MasterContentCode structure
        /// </summary>
        public MasterContentCode(string masterCode, string childCode)
        {
            _masterCode = masterCode;
            _childCode = childCode;
        }

        /// <summary>
        /// Gets the master code extracted from master content code.
        /// </summary>
        public string MasterCode
        {
            get { return _masterCode; }
        }

        /// <summary>
        /// Gets the child code extracted from master content code.
        /// </summary>
        public string ChildCode
        {
            get { return _childCode; }
        }
    }
}
