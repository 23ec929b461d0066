namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// An enumeration that defines the possible positions of Caption in a BarCode Control
	/// </summary>
	public enum BarCodeCaptionPosition
	{
		/// <summary>
		/// None is value 0, so an unset position places no caption.
		/// </summary>
		None,

		Above,

		Below
	}
}
