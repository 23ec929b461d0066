/*
 * Numbers preset-key fields 0 to 15, starting with the keyboard, page and key numbers, so
 * SR_PRESET_KEY_FIELDS_END, at 16, counts them.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SR_PRESET_KEY_FIELDS : int
    {
        KEYBOARD_NO,
        PAGE_NO,
        KEY_NO,
        KEY_TYPE,
        KEY_DATA,
        DESCRIPTION,
        IMAGE_NO,
        KEY_SIZE,
        BACK_COLOR,
        TEXT_COLOR,
        USE_DEFAULT,
        DEFAULT_KEY_SIZE,
        DEFAULT_FONT,
        DEFAULT_BACK_COLOR,
        DEFAULT_TEXT_COLOR,
        PAGE_NAME,
        SR_PRESET_KEY_FIELDS_END
    }
}
