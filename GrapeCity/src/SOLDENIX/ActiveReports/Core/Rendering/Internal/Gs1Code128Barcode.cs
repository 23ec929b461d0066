/*
 * Prefixed Code 128 variant that drops carriage returns from the value, turns each line feed into
 * character 0x2000 and reports FNC1 support.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Gs1Code128Barcode : PrefixedCode128Barcode
    {
        protected override string NormalizeValue(string a)
        {
            if (!string.IsNullOrEmpty(a))
                return a.Replace("\r", "").Replace('\n', (char)0x2000);
            return a;
        }

        public override bool HasFnc1Support => true;
    }
}
