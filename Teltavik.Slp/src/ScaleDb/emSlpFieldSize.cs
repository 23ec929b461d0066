// Written for the build: the flag count of a label setup field, as the other setup fields use
// (new SlpField(2)).
namespace Teltavik.Slp.ScaleDb
{
	public enum emSlpFieldSize
	{
		ECompactField = 2,
	}
}
