// RSA.Create() of .NET Framework and Mono gives RSACryptoServiceProvider, which encrypts with OAEP
// over SHA-1 only; the licence requests are encrypted with OAEP over SHA-256, as RSA.Create() of
// .NET 5 and later does. This RSA holds a public key, encrypts with BouncyCastle and verifies
// signatures with the framework's own RSA; it is the program's RSA from the time its assembly
// loads.
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

public sealed class PublicKeyRsa : RSA
{
    private RSAParameters key;

    [ModuleInitializer]
    internal static void Register()
    {
        CryptoConfig.AddAlgorithm(typeof(PublicKeyRsa), "RSA", "System.Security.Cryptography.RSA");
    }

    public override RSAParameters ExportParameters(bool includePrivateParameters)
    {
        if (includePrivateParameters)
            throw new CryptographicException();
        return key;
    }

    public override void ImportParameters(RSAParameters parameters)
    {
        key = parameters;
        KeySizeValue = parameters.Modulus.Length * 8;
    }

    public override byte[] Encrypt(byte[] data, RSAEncryptionPadding padding)
    {
        IAsymmetricBlockCipher cipher = padding == RSAEncryptionPadding.Pkcs1
            ? new Pkcs1Encoding(new RsaEngine())
            : new OaepEncoding(new RsaEngine(), DigestUtilities.GetDigest(padding.OaepHashAlgorithm.Name));
        cipher.Init(true, new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, key.Modulus), new Org.BouncyCastle.Math.BigInteger(1, key.Exponent)));
        return cipher.ProcessBlock(data, 0, data.Length);
    }

    public override bool VerifyHash(byte[] hash, byte[] signature, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
    {
        using var rsa = new RSACryptoServiceProvider();
        rsa.ImportParameters(key);
        return rsa.VerifyHash(hash, signature, hashAlgorithm, padding);
    }

    protected override byte[] HashData(byte[] data, int offset, int count, HashAlgorithmName hashAlgorithm)
    {
        using var hash = HashAlgorithm.Create(hashAlgorithm.Name);
        return hash.ComputeHash(data, offset, count);
    }
}
