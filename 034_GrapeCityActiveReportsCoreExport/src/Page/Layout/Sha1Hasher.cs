/*
 * Computes the 20-byte SHA-1 digest of a byte array with BouncyCastle's Sha1Digest, using one
 * update and one finalization.
 */
using Org.BouncyCastle.Crypto.Digests;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
    internal sealed class Sha1Hasher
    {
        public byte[] ComputeHash(byte[] input)
        {
            var digest = new Sha1Digest();
            digest.BlockUpdate(input, 0, input.Length);
            var result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }
    }
}
