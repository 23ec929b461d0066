// Written for the build: the scale link codes of the scripting interface
// (SlpScriptingScaleDef.nScaleLink, as its comment gives them: standalone 0, linked to a master 2),
// the values of SlpScaleDef.m_nScaleType.
namespace Teltavik.Slp.Scripting
{
    public enum SlpScaleLink
    {
        Standalone = 0,
        Master = 2,
    }
}
