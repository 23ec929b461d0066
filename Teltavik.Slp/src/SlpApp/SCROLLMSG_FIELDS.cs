/*
 * Numbers the scroll-message fields. Twelve common settings come first at 0 to 11, followed by
 * four blocks of display-specific settings, and SCROLLMSG_FIELDS_END closes the list. Every block
 * opens with the same four text and image timing settings. The first block then adds six image
 * switches, and each later block adds six media fields and six media-type fields.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SCROLLMSG_FIELDS : int
    {
        SCROLLMSG_NO,
        IS_SCROLL,
        DISPLAY_MODE,
        DISPLAY_DATE,
        DISPLAY_TIME,
        CONSECUTIVE_MSG,
        REVERSE_FONT,
        MESSAGE_TEXT,
        SR_DISPLAY,			// SRDISPLAY (1=TIVO5000 2=TIVO7000)
        SIZE,		// FONTSIZE(9=“9ポイント”10=“10ポイント”12=“12ポイント”16=“16ポイント”24=“24ポイント”48=“48ポイント”）
        SPEED,				// DISPSPEED(1=“遅い”2=“普通”3=“速い”）
        NO_TIME_FLASH,		// IS_NOTIMEFLASH(0=タイマー点灯 / 1=タイマー不灯）

        // TIVO-8000
        TEXT_MOVING_SPEED,	// TEXTSCROLLSPEED(1=“遅い”2=“速い”）
        /// <summary>
        /// The block that starts with TEXT_MOVING_SPEED at 12 spans 12 to 21: four settings, then
        /// IMAGE1 to IMAGE6 at 16 to 21, with no media-type fields.
        /// </summary>
        TEXT_DISPLAY_TYPE,	// TEXTEFFECT(1=“ｽｸﾛｰﾙ”2=“固定”3=“ﾌﾞﾗｲﾝﾄﾞ”）
        TEXT_WAITING_TIME,	// TEXTEFFTIME(1=“0.5秒”2=“1秒”3=“2秒”）
        IMAGE_CHANGE_SPEED,	// IMAGEEFFSPEED(1=“遅い”2=“普通”3=“速い”）
        IMAGE1,				// IMAGE1(0=使用不可、1=使用可)
        IMAGE2,				// IMAGE2(0=使用不可、1=使用可)
        IMAGE3,				// IMAGE3(0=使用不可、1=使用可)
        IMAGE4,				// IMAGE4(0=使用不可、1=使用可)
        IMAGE5,				// IMAGE5(0=使用不可、1=使用可)
        IMAGE6,				// IMAGE6(0=使用不可、1=使用可)

        // UNI-9
        UNI9_TEXT_MOVING_SPEED,
        /// <summary>
        /// The block that starts with UNI9_TEXT_MOVING_SPEED at 22 has 16 fields: settings at 22 to
        /// 25, MEDIA1 to MEDIA6 at 26 to 31, and MEDIATYPE1 to MEDIATYPE6 at 32 to 37. The
        /// unprefixed MEDIA and MEDIATYPE names belong to this block.
        /// </summary>
        UNI9_TEXT_DISPLAY_TYPE,
        UNI9_TEXT_WAITING_TIME,
        UNI9_IMAGE_CHANGE_SPEED,
        MEDIA1,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIA2,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIA3,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIA4,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIA5,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIA6,				// TEXT(""0""=はい,""1""=いいえ);
        MEDIATYPE1,			// TEXT("0"=静止画,"1"=ホームページ);
        MEDIATYPE2,			// TEXT("0"=静止画,"1"=ホームページ);
        MEDIATYPE3,			// TEXT("0"=静止画,"1"=ホームページ);
        MEDIATYPE4,			// TEXT("0"=静止画,"1"=ホームページ);
        MEDIATYPE5,			// TEXT("0"=静止画,"1"=ホームページ);
        MEDIATYPE6,			// TEXT("0"=静止画,"1"=ホームページ);

        // UNI-8
        UNI8_TEXT_MOVING_SPEED,
        /// <summary>
        /// The block that starts with UNI8_TEXT_MOVING_SPEED repeats the same 16-field layout at 38
        /// to 53, so each field sits 16 above its counterpart in the block before.
        /// </summary>
        UNI8_TEXT_DISPLAY_TYPE,
        UNI8_TEXT_WAITING_TIME,
        UNI8_IMAGE_CHANGE_SPEED,
        UNI8_MEDIA1,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIA2,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIA3,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIA4,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIA5,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIA6,				// TEXT(""0""=はい,""1""=いいえ);
        UNI8_MEDIATYPE1,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI8_MEDIATYPE2,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI8_MEDIATYPE3,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI8_MEDIATYPE4,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI8_MEDIATYPE5,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI8_MEDIATYPE6,			// TEXT("0"=静止画,"1"=ホームページ);

        // UNI-10,
        UNI10_TEXT_MOVING_SPEED,
        /// <summary>
        /// The block that starts with UNI10_TEXT_MOVING_SPEED repeats the layout again at 54 to 69,
        /// another 16 places on.
        /// </summary>
        UNI10_TEXT_DISPLAY_TYPE,
        UNI10_TEXT_WAITING_TIME,
        UNI10_IMAGE_CHANGE_SPEED,
        UNI10_MEDIA1,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIA2,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIA3,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIA4,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIA5,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIA6,				// TEXT(""0""=はい,""1""=いいえ);
        UNI10_MEDIATYPE1,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI10_MEDIATYPE2,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI10_MEDIATYPE3,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI10_MEDIATYPE4,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI10_MEDIATYPE5,			// TEXT("0"=静止画,"1"=ホームページ);
        UNI10_MEDIATYPE6,			// TEXT("0"=静止画,"1"=ホームページ);

        /// <summary>
        /// SCROLLMSG_FIELDS_END is 70, one past UNI10_MEDIATYPE6 at 69, which makes it the total
        /// field count. Inserting a member earlier shifts every later value.
        /// </summary>
        SCROLLMSG_FIELDS_END,
    }
}
