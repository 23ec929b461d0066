namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
   /// Represents a RDL Slider component
   /// </summary>
  public class Slider
  {
        /// <summary>
        /// Represents a RDL Hidden value component
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Represents a RDL LabelData component
        /// </summary>
        public LabelData LabelData { get; set; }
    }
}
