// Written for the build: the data item of a label unit that holds the bar code angle (Shape), kept as the unit's Orientation property.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpDataType
	{
		dataItemBarcodeAngle = (int)Teltavik.Slp.ScaleDb.SlpLabelProp.Orientation,
	}
}
