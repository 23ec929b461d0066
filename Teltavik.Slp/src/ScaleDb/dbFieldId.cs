// Written for the build: the field ids that SlpDataBlock always writes as plain four-byte numbers.
// No file shows their numbers and nothing calls those serializers, so the values are set apart
// from every real field id (which count from 0).
namespace Teltavik.Slp.ScaleDb
{
	public enum dbFieldId
	{
		dbidPick = -10,
		dbidGive = -11,
		dbidUnitID0 = -12,
		dbidUnitID2 = -13,
		dbidUnitID3 = -14,
	}
}
