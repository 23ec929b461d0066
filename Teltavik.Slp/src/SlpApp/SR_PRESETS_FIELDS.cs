/*
 * Numbers three preset-keyboard fields 0 to 2, so SR_PRESETS_FIELDS_END, at 3, is their count.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SR_PRESETS_FIELDS : int
    {
        KEYBOARD_NO,
        KEYBOARD_NAME,
        KEYBOARD_TYPE,
        SR_PRESETS_FIELDS_END
    }
}
