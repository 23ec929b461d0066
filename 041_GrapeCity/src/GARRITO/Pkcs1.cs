using System;

namespace GARRITO
{
    /// <summary>
    /// PKCS #1 v1.5 signature check (EMSA-PKCS1-v1_5 with SHA-256, RFC 8017 section 8.2.2) for
    /// <see cref="RSA.VerifyData"/>: the signature is opened with the public key and must give
    /// 00 01 FF..FF 00, the SHA-256 DigestInfo prefix and the hash.
    /// </summary>
    internal static class Pkcs1
    {
        private static readonly byte[] Sha256DigestInfo =
        {
            0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20
        };

        public static bool Verify_v15(RSA rsa, byte[] hash, byte[] signature)
        {
            int k = rsa.ModulusLength;
            if (hash == null || hash.Length != 32 || signature == null || signature.Length != k)
                return false;
            int tLen = Sha256DigestInfo.Length + hash.Length;
            if (k < tLen + 11)
                return false;
            byte[] em = rsa.Decrypt(signature);
            if (em.Length != k || em[0] != 0x00 || em[1] != 0x01)
                return false;
            int separator = k - tLen - 1;
            for (int i = 2; i < separator; i++)
            {
                if (em[i] != 0xff)
                    return false;
            }
            if (em[separator] != 0x00)
                return false;
            bool same = true;
            for (int i = 0; i < Sha256DigestInfo.Length; i++)
                same &= em[separator + 1 + i] == Sha256DigestInfo[i];
            for (int i = 0; i < hash.Length; i++)
                same &= em[k - hash.Length + i] == hash[i];
            return same;
        }
    }
}
