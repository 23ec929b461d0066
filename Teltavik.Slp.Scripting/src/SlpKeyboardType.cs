// Written for the build: the on-screen keyboard codes of the scripting interface
// (SlpScriptingScaleDef.nBench, as its comment gives them: Keypad 0, Bench 1).
namespace Teltavik.Slp.Scripting
{
    public enum SlpKeyboardType
    {
        KeyPad = 0,
        Bench = 1,
    }
}
