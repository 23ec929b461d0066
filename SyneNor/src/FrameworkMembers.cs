// Members of .NET 5 and later that the licence code calls and .NET Framework 4.8 lacks, written
// here with the framework's own classes so that they do the same work.
using System.Formats.Asn1;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;

internal static class FrameworkMembers
{
    extension(PlatformID)
    {
        /// <summary>
        /// The value .NET 5 gives an unknown platform; the framework reports no platform so.
        /// </summary>
        public static PlatformID Other => (PlatformID)7;
    }

    extension(HttpRequestException e)
    {
        /// <summary>
        /// The framework's exception carries no status code; the message holds it.
        /// </summary>
        public HttpStatusCode? StatusCode => null;
    }

    extension(Rfc2898DeriveBytes)
    {
        public static byte[] Pbkdf2(string password, byte[] salt, int iterations, HashAlgorithmName hashAlgorithm, int outputLength)
        {
            using var kdf = new Rfc2898DeriveBytes(password, salt, iterations, hashAlgorithm);
            return kdf.GetBytes(outputLength);
        }
    }

    /// <summary>
    /// Reads a DER SubjectPublicKeyInfo that holds a named-curve EC point into the key.
    /// </summary>
    public static void ImportSubjectPublicKeyInfo(this ECDsa key, byte[] source, out int bytesRead)
    {
        var reader = new AsnReader(source, AsnEncodingRules.DER);
        bytesRead = reader.PeekEncodedValue().Length;
        var info = reader.ReadSequence();
        var algorithm = info.ReadSequence();
        algorithm.ReadObjectIdentifier();
        var curve = algorithm.ReadObjectIdentifier();
        var point = info.ReadBitString(out _);
        // Only the uncompressed form: 04, then X and Y of equal length.
        if (point.Length % 2 != 1 || point[0] != 4)
            throw new CryptographicException();
        int size = point.Length / 2;
        key.ImportParameters(new ECParameters
        {
            Curve = ECCurve.CreateFromValue(curve),
            Q = new ECPoint { X = point.Skip(1).Take(size).ToArray(), Y = point.Skip(1 + size).ToArray() },
        });
    }
}
