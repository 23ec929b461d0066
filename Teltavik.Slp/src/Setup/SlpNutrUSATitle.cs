/*
 * Numbers five free title slots 0 to 4, and the end marker at 5 is their count.
 */
using SlpSA = System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
    #region Part of Cassette.cs
    public enum SlpNutrUSATitle
    {
        Free1	= 0,
        Free2,
        Free3,
        Free4,
        Free5,
        SlpNutrUSATitle_End
    };
    #endregion
}
