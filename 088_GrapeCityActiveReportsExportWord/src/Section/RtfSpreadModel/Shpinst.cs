namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// A shape's anchor rectangle in twips (\shpleft, \shptop, \shpright, \shpbottom).
	/// </summary>
	internal struct Shpinst
	{
		public int shpleft;
		public int shptop;
		public int shpright;
		public int shpbottom;
	}
}
