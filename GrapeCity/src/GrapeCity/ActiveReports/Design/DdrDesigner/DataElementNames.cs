namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	/// <summary>
	/// Names of the properties that smart panel editors bind by name (declared nowhere; from its
	/// callers): the map element template's DataElementLabel, the map item's DockOutsideViewport and
	/// the formatted text designer's EncodeMailMergeFields shadow property.
	/// </summary>
	internal static class DataElementNames
	{
		public const string DataElementLabel = "DataElementLabel";
		public const string DockOutsideViewport = "DockOutsideViewport";
		public const string EncodeMailMergeFields = "EncodeMailMergeFields";
	}
}
