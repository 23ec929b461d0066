/*
 * Code 128 variant that puts marker byte 240 (FUNC1) before the data, so outside binary mode the
 * base encoder writes FNC1 right after the start code.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class PrefixedCode128Barcode : Code128Barcode
    {
        protected override void ValidateInput()
        {
            // Prepend FNC1 to the value
            var prefixed = new byte[binaryData.Length + 1];
            prefixed[0] = (byte)240;
            for (var i = 0; i < binaryData.Length; i++)
                prefixed[i + 1] = binaryData[i];
            binaryData = prefixed;
            // A FixLength of -1 stays as is; otherwise it grows by one to count the added byte.
            if (FixLength != -1) FixLength++;
            base.ValidateInput();
        }
    }
}
