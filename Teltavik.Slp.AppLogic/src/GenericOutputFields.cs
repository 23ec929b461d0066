namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Fields of the generic output table (SlpDataTableId.GENERICOUTPUTTABLE) that the text export
	/// treats apart. No table of this build has them: the id matches no field.
	/// </summary>
	public enum GenericOutputFields : int
	{
		EXPORTMASTERIDASCOLUMN = -1,
	}
}
