namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// Where an image's picture bytes are spliced into the RTF text: the byte position and the image's index in the
	/// export's image cache. A value type: the export copies the last entry, changes it and adds the copy.
	/// </summary>
	internal struct PosOffSets
	{
		public int startPos;
		public int imageIndex;

		public PosOffSets(int startPos, int imageIndex)
		{
			this.startPos = startPos;
			this.imageIndex = imageIndex;
		}
	}
}
