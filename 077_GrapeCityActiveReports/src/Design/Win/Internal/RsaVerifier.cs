/*
 * Holds an RSA public modulus and exponent as BigIntegers and checks signatures with them.
 * ImportParameters must run first. EncryptValue then computes input^e mod n as a 128-byte
 * big-endian block. VerifyData hashes the data and passes this instance, the hash and the
 * signature to Pkcs1Verifier.
 */
using System;
using System.Numerics;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal class RsaVerifier
    {
        public const int KeySize = 1024;
        private BigInteger n;
        private BigInteger e;

        #region ==== methods ====
        public byte[] EncryptValue(byte[] input)
        {
            BigInteger bigData = new BigInteger(ToUnsignedBigEndian(input));
            BigInteger result = BigInteger.ModPow(bigData, e, n);
            // A 1024-bit key gives 1024 / 8 = 128 bytes.
            return GetPaddedValue(result, KeySize / 8);
        }

        public void ImportParameters(RsaParameters ke)
        {
            this.e = new BigInteger(ToUnsignedBigEndian(ke.Exponent));
            this.n = new BigInteger(ToUnsignedBigEndian(ke.Modulus));
        }

        private byte[] GetPaddedValue(BigInteger result, int numBytes)
        {
            // ToByteArray is little-endian, so reversing it gives big-endian. Values at least
            // numBytes long are returned unchanged, and shorter ones are left-padded with zeros.
            byte[] resultBytes = result.ToByteArray();
            Array.Reverse(resultBytes);
            if (resultBytes.Length >= numBytes)
            {
                return resultBytes;
            }
            byte[] array2 = new byte[numBytes];
            Buffer.BlockCopy(resultBytes, 0, array2, numBytes - resultBytes.Length, resultBytes.Length);
            // Zeroes the temporary copy once its bytes have been moved.
            Array.Clear(resultBytes, 0, resultBytes.Length);
            return array2;
        }

        public bool VerifyData(byte[] data, byte[] signature)
        {
            DigestComputer digest = new DigestComputer();
            byte[] hashCode = digest.ComputeHash(data);
            return Pkcs1Verifier.Verify_v15(this, hashCode, signature);
        }

        /// <summary>
        /// The input is unsigned big-endian. A zero byte is prepended and the whole array reversed
        /// into BigInteger's little-endian order, so the zero becomes a high sign byte. {0x80}
        /// becomes {0x80, 0x00}, which is read as 128 rather than -128. Null or empty input is
        /// returned as is.
        /// </summary>
        private byte[] ToUnsignedBigEndian(byte[] src)
        {
            if (src == null || src.Length == 0)
            {
                return src;
            }
            byte[] array = new byte[src.Length + 1];
            array[0] = 0;
            Array.Copy(src, 0, array, 1, src.Length);
            Array.Reverse(array);
            return array;
        }
        #endregion
    }
}
