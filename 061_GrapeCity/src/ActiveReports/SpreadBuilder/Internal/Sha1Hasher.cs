/*
 * Computes the SHA-1 digest of a whole byte array with BouncyCastle. Each call uses a new digest
 * object, so instances keep no state between calls.
 */
using Org.BouncyCastle.Crypto.Digests;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal sealed class Sha1Hasher
    {
        public byte[] ComputeHash(byte[] input)
        {
            var sha1 = new Sha1Digest();
            sha1.BlockUpdate(input, 0, input.Length);
            byte[] output = new byte[sha1.GetDigestSize()];
            sha1.DoFinal(output, 0);
            return output;
        }
    }
}
