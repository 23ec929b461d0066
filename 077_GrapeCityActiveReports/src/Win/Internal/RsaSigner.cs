/*
 * Checks RSA signatures with big-integer arithmetic over the exponent and modulus given to
 * ImportParameters. VerifyData hashes the data and hands the hash, the signature and this instance
 * to Pkcs1Verifier2.Verify_v15. EncryptValue turns a big-endian byte array into a value x and
 * computes x^e mod n. ImportParameters must run first, because n starts at zero and
 * BigInteger.ModPow throws DivideByZeroException for a zero modulus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
namespace GrapeCity.ActiveReports.Win.Internal
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class RsaSigner
    {
        /// <summary>
        /// 1024 bits is 128 bytes, the width EncryptValue pads its result to.
        /// </summary>
        public const int KeySize = 1024;

        private BigInteger n;

        private BigInteger e;

        public RsaSigner()
        {
        }

        public byte[] EncryptValue(byte[] data)
        {
            BigInteger big = BigInteger.ModPow(new BigInteger(ToUnsignedBigEndian(data)), e, n);
            // The fixed width of 128 bytes matches KeySize / 8.
            return GetPaddedValue(big, 128);
        }

        public void ImportParameters(RsaKeyParameters parameters)
        {
            e = new BigInteger(ToUnsignedBigEndian(parameters.Exponent));
            n = new BigInteger(ToUnsignedBigEndian(parameters.Modulus));
        }

        private byte[] GetPaddedValue(BigInteger value, int length)
        {
            // ToByteArray is little-endian, so reversing it gives big-endian. For example, 0x0102
            // becomes [02,01], is reversed to [01,02], and is then placed at offsets 126–127 of a
            // zeroed 128-byte array.
            byte[] array = value.ToByteArray();
            Array.Reverse(array);
            // When the value's top bit is set, a sign byte can make the array 129 bytes, and it is
            // returned unpadded.
            if (array.Length >= length)
            {
                return array;
            }

            byte[] array2 = new byte[length];
            Buffer.BlockCopy(array, 0, array2, length - array.Length, array.Length);
            // Only the temporary copy is wiped; the padded result is unaffected.
            Array.Clear(array, 0, array.Length);
            return array2;
        }

        public bool VerifyData(byte[] data, byte[] signature)
        {
            DigestComputer digest = new DigestComputer();
            byte[] hash = digest.ComputeHash(data);
            return Pkcs1Verifier2.Verify_v15(this, hash, signature);
        }

        private byte[] ToUnsignedBigEndian(byte[] bytes)
        {
            // Null or empty input is returned as-is, and an empty array converts to BigInteger
            // zero.
            if (bytes == null || bytes.Length == 0)
            {
                return bytes;
            }

            // A zero byte is prepended to the big-endian input and the whole array is reversed.
            // The zero then becomes the most significant little-endian byte, so the BigInteger
            // constructor never reads the value as negative.
            byte[] array = new byte[bytes.Length + 1];
            array[0] = 0;
            Array.Copy(bytes, 0, array, 1, bytes.Length);
            Array.Reverse(array);
            return array;
        }
    }
}
