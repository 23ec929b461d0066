// Written for the build: the archive versions of SlpSetupLabel (CheckVersion numbers from 100).
namespace Teltavik.Slp.ScaleDb
{
	public enum emSlpSetupLabelVersion
	{
		E100 = 100,
		E101 = 101,
		E102 = 102,
		E103 = 103,
	}
}
