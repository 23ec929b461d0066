using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// The SHA-256 digest that RsaVerifier.VerifyData hashes the signed text with (declared nowhere;
    /// the platform path of LicenseCrypto.VerifySign verifies with SHA-256 too).
    /// </summary>
    internal sealed class DigestComputer2
    {
        public byte[] ComputeHash(byte[] buffer)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(buffer);
        }
    }

    /// <summary>
    /// PKCS #1 v1.5 signature check for RsaVerifier (declared nowhere; written from its caller): the
    /// signature opened with the public key must give 00 01 FF..FF 00, the SHA-256 DigestInfo and the hash.
    /// </summary>
    internal static class Pkcs1Verifier3
    {
        private static readonly byte[] Sha256DigestInfo =
        {
            0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20
        };

        public static bool Verify_v15(RsaVerifier rsa, byte[] hash, byte[] signature)
        {
            const int k = RsaVerifier.KeySize / 8;
            if (hash == null || hash.Length != 32 || signature == null || signature.Length != k)
                return false;
            byte[] em = rsa.EncryptValue(signature);
            int separator = k - Sha256DigestInfo.Length - hash.Length - 1;
            if (em.Length != k || em[0] != 0x00 || em[1] != 0x01 || em[separator] != 0x00)
                return false;
            bool same = true;
            for (int i = 2; i < separator; i++)
                same &= em[i] == 0xff;
            for (int i = 0; i < Sha256DigestInfo.Length; i++)
                same &= em[separator + 1 + i] == Sha256DigestInfo[i];
            for (int i = 0; i < hash.Length; i++)
                same &= em[k - hash.Length + i] == hash[i];
            return same;
        }
    }
}
