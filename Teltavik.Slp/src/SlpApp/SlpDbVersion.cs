/*
 * Declares the database version numbers and the hard-key font style bits. SlpDbVersion values rise
 * in declaration order from VersionNone at 0 to Version476, so comparing two members numerically
 * orders them as listed. SlpHardKeyFontStyle gives each style its own bit so that styles can be
 * combined.
 */
#region UsingDirectives
#endregion

namespace Teltavik.Slp.SlpApp
{
    public enum SlpDbVersion : int
    {
        VersionNone = 0,
        Version1 = 100,
        Version2 = 200,
        Version21 = 202,
        /// <summary>
        /// A leading zero does not make a C# literal octal, so 0203 is decimal 203, one above
        /// Version21's 202.
        /// </summary>
        Version211 = 0203,
        Version211F = 0204,
        Version221G = 0205,
        Version22 = 0206,
        /// <summary>
        /// 0244 is decimal 244, so Version31B still sorts below Version30 at 300 even though its
        /// name mentions 31.
        /// </summary>
        Version31B = 0244,
        Version30 = 300,
        Version31 = 301,
        Version324 = 324,
        Version325 = 325,
        Version326 = 326,
        Version327 = 327,
        /// <summary>
        /// VersionDummy holds 400, which places it between Version327 at 327 and Version401 at 401
        /// in any numeric comparison.
        /// </summary>
        VersionDummy = 400,
        Version401 = 401,
        Version403 = 403,
        Version404 = 404,
        Version405 = 405,
        Version406 = 406,
        Version407 = 407,
        Version408 = 408,
        Version409 = 409,
        Version410 = 410,
        Version411 = 411,
        Version412 = 412,
        Version413 = 413,
        Version414 = 414,
        Version415 = 415,
        Version416 = 416,
        Version417 = 417,
        Version418 = 418,
        Version419 = 419,
        Version420 = 420,
        Version421 = 421,
        Version422 = 422,
        Version423 = 423,
        Version424 = 424,
        Version425 = 425,
        Version426 = 426,
        Version427 = 427,
        Version428 = 428,
        Version429 = 429,
        Version430 = 430,
        Version431 = 431,
        Version432 = 432,
        Version433 = 433,
        Version434 = 434,
        Version435 = 435,
        Version436 = 436,
        Version437 = 437,
        Version438 = 438,
        Version439 = 439,
        Version440 = 440,
        Version441 = 441,
        Version442 = 442,
        Version443 = 443,
        Version444 = 444,
        Version445 = 445,
        Version446 = 446,
        Version447 = 447,
        Version448 = 448,
        Version449 = 449,
        Version450 = 450,
        Version451 = 451,
        Version452 = 452,
        Version453 = 453,
        Version454 = 454,
        Version455 = 455,
        Version456 = 456,
        Version457 = 457,
        Version458 = 458,
        Version459 = 459,
        Version460 = 460,
        Version461 = 461,
        Version462 = 462,
        Version463 = 463,
        Version464 = 464,
        Version465 = 465,
        Version466 = 466,
        Version467 = 467,
        Version468 = 468,
        Version469 = 469,
        Version470 = 470,
        Version471 = 471,
        Version472 = 472,
        Version473 = 473,
        Version474 = 474,
        Version475 = 475,
        Version476 = 476,
    };

    /// <summary>
    /// Each style is a separate hex digit's low bit (bits 0, 4, 8 and 12), so styles combine with
    /// OR. For example, Bold | Italic is 0x0101, which is 257. The enum has no Flags attribute, so
    /// ToString on a combined value prints the number rather than the style names.
    /// </summary>
    public enum SlpHardKeyFontStyle : int
    {
        Bold = 0x0001,
        Strikeout = 0x0010,
        Italic = 0x0100,
        Underline = 0x1000,
    }
}
