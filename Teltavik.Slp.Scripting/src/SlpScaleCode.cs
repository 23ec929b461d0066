// Written for the build: the scale type codes of the scripting interface (SlpScriptingScaleDef
// .nScaleType, as its comment gives them: UNI-5 1, WM-NANO 2, UNI-3 3).
namespace Teltavik.Slp.Scripting
{
    public enum SlpScaleCode
    {
        Uni5 = 1,
        WM_Nano = 2,
        Uni3 = 3,
    }
}
