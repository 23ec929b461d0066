namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Flags of a label setup property (an SlpField of emSlpFieldSize.ECompactField flags): the
	/// type flag, and the key flag that the label units name the property by (GetFlag(1) in
	/// SlpLabelFormat). EFieldKeyGiven is the type of a property whose key is its slot in the file.
	/// </summary>
	public enum emSlpFieldFlags
	{
		EFieldType = 0,
		EFieldKey = 1,
		EFieldKeyGiven = 1,
	}
}
