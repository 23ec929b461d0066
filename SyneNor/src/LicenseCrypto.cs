/*
 * Holds the cryptographic helpers of the licensing client: RSA encryption of request text, RSA and
 * ECDSA signature checks, AES decryption with a PBKDF2-derived key and IV, version packing and
 * unpadded Base64 text. Public keys are chosen by the shared static Variant, so every RSA and
 * ECDSA call depends on Variant having been set to one of the listed codes first. It also contains
 * HmacKeyStream, a hand-written PBKDF2 stream over SHA-256.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class LicenseCrypto {
    /// <summary>
    /// Builds the RSA public key for the current Variant on every access; the exponent is fixed and
    /// only the modulus varies. An unlisted Variant leaves the modulus empty.
    /// </summary>
    static RSAParameters publicKeyRSA {
        get {
            string modulusStr = "";
            switch (Variant) {
                case "PZ":
                modulusStr = "pzTu1xbdHs+RMhR9C/nQ7d/zXJa5abChsPNkDouPqG7UOJVDP135rDNfKetvH6Bm+w4qxx3FqfSUJad3PQoAv+VJiih/9d85WCBURsvW0qJ1liz9P5pnHa7oZJ4WBKXIzl+Q75TJCaiYp9GlZQR9ZossMeTQjS04JlCcEOVmr/wZ0v2r4A1RxUvX24itwfbc+mOsXsqTomfVGj0dlUcl7wT0X9Ylosp9Ew7iwyzGt+ptqBr3WdSM+pkK9ZyQz9tdMIsGyh0H21TEEREUPSMMqpmjwynuweWQMws7nFOjJaS/FF/6cRQyzZzH66xyHoNIHekO01i68PpGRFdXxo36TQ==";
                break;
                case "UU":
                modulusStr = "uuoVwN/8j+dc5zrn1W/c/ywBQ72bqh7DsOE+wUGQdoZ8PRXmBmE7VWlkys19R7syVi+sgsR/0hK8junTu7HLPZNS3CD6z5L6ozWuWlxUIlUlQTJ+vt7YFwtChf7cEk2jUeVWbNzTyoiCdC27ehKYFayoGMWhMFaFXC4FpdYqZK1C4nPlZbRrTbFIaf8oBvs79NvlqLruz+5pQ6CGr2MG3ZLd/D6OU1gdCTKhw/0DSpd1OXa/Bze6KsGwYr1y8yT7fRM6gDhTIEYjhT3W8GTfyYYv1mNerWFjgR7VWjxR0HTbYc+QnNvmLm4EW+pBiw/AIkS4eRZUOBPJ7APwseqQLQ==";
                break;
                case "1F":
                modulusStr = "1FiknBAPBiCx6/iWySjA/YVC565sZxLeKpnNy+mabeYdCOgN8aMh3F00FKV03XgO/vcnV7I74EFsDbkJ40+KYhNIBLGO5mCBk8nyBI/DVc2tfBzUXSwBMa7Jlh9evNM8aFRqIFOexSEybs5fNNhcftZI2bvAskRrOaUm/PVvlOVNUZc2DUdBYAW+MzNYjZoLLwnRCEFdzI2ISpqL0NCtlWAD7MaU7Q02IrGs32iravM4xRBRmaIqQtgh+JL3UnBbjIA93WfE+1j8xmoKcBFUsDacFS7oEOeuhq+isDfQrF8gMIgvthNb/CTABgWllfrL93jf0dNLLHO6Rp9HFgYEOQ==";
                break;
                case "47":
                modulusStr = "47Fr66YXGB1jARfIR7SfKlbJr92AZwZ+7sKpI5eEDkGpEuY5Xxy30wgsOOCfNbgUbdQcukvKPLAsVGgl9iobQEWBG1haAFaAN5slVz3tLReocFvtOAd2ngQUSLFmmmD5PXGpO5V+DMlwBFfZE1AVyolasEg6dbrg3yASHGrLvxv43MpMf3K/hjxiAbk/V37g1SJD5RMe3N48W60CfjzJ7HeV2fXQz2pwscj4v2t4Mg6G9DpqQ8ScR+rzuVrzjK9lxs4yMzh7XA9oxbtXKOpjgxzuqPHg00/WtlIaVbcR+RpwliLOdB0bwcNz/Uzoq1EBQJVz06tETmIFSCMru6ekSQ==";
                break;
            }
            return new RSAParameters {
                Modulus = Convert.FromBase64String(modulusStr),
                Exponent = Convert.FromBase64String("AQAB")
            };
        }
    }

    /// <summary>
    /// Process-wide and mutable; it selects the keys and is also written into request strings by
    /// ActivationSigner, so changing it mid-flow switches keys for all later calls.
    /// </summary>
    public static string Variant {
        get ; set;
    } = "";

    /// <summary>
    /// The SHA-256 digest of the UTF-8 text is rendered with Base32Codec, giving 52 characters;
    /// hashLength keeps that many from the start and throws ArgumentOutOfRangeException when larger
    /// than 52.
    /// </summary>
    public static string Sha256Hex(string str, int? hashLength= null) {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
        string hashed = Base32Codec.Encode(SHA256.Create().ComputeHash(data));
        if (hashLength.HasValue) {
            hashed = hashed.Substring(0, hashLength.Value);
        }
        return hashed;
    }

    /// <summary>
    /// Returns a new RSA instance on each call; the caller owns and disposes it, as both users here
    /// do with using.
    /// </summary>
    static RSA getPublicRSA() {
        RSA rsa = RSA.Create();
        rsa.ImportParameters(publicKeyRSA);
        return rsa;
    }

    /// <summary>
    /// Encrypts the UTF-8 bytes in independent blocks of at most packetSize bytes, encodes each
    /// ciphertext with Base32Codec and joins them with semicolons. Example: 200 bytes at size 190
    /// give blocks of 190 and 10 bytes and two parts. Empty text gives an empty string, since the
    /// loop never runs. Blocks are not chained, so a reader must decrypt each part and concatenate
    /// them in order.
    /// </summary>
    public static string RsaEncryptChunks(string txt, int packetSize, RSAEncryptionPadding padding) {

        List<string> encryptedBlocks = new List<string>();

        using (var rsa = getPublicRSA()) {
            List<byte> bytes = System.Text.Encoding.UTF8.GetBytes(txt).ToList();
            for (int i = 0; i * packetSize < bytes.Count; i++) {
                // The last block takes whatever remains, so it may be shorter than packetSize.
                int limit = Math.Min(packetSize, bytes.Count - i * packetSize);
                var encryptedBytes = rsa.Encrypt(bytes.GetRange(i * packetSize, limit).ToArray(), padding);
                encryptedBlocks.Add(Base32Codec.Encode(encryptedBytes));
            }
        }
        return String.Join(";", encryptedBlocks);
    }

    /// <summary>
    /// Checks an RSA PKCS#1 v1.5 signature over the SHA-256 of data against the Variant public key;
    /// a mismatch returns false.
    /// </summary>
    public static bool VerifyRsa(byte[] data, byte[] signature) {
        using (var rsa = getPublicRSA()) {
            return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    /// Derives a 16-byte IV and a 32-byte AES-256 key with PBKDF2 from two separate secrets, both
    /// salted with the bytes of sid, so the same inputs always reproduce the same pair. The caller
    /// disposes the returned Aes.
    /// </summary>
    private static Aes GenerateAesKey(string baseIV, string baseKey, Guid sid, int iterations, HashAlgorithmName algorithm) {
        Aes aes = Aes.Create();
        aes.IV = Rfc2898DeriveBytes.Pbkdf2(baseIV, sid.ToByteArray(), iterations, algorithm, 128 / 8);
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(baseKey, sid.ToByteArray(), iterations, algorithm, 256 / 8);
        return aes;
    }

    /// <summary>
    /// Uses the Aes defaults, CBC with PKCS7 padding, and reads the plaintext through a
    /// StreamReader, which decodes UTF-8 unless a byte order mark says otherwise. A wrong secret,
    /// sid, iteration count or algorithm usually surfaces as a CryptographicException on padding
    /// rather than as garbled text.
    /// </summary>
    public static string DecryptAes(byte[] data, string baseIV, string baseKey, Guid sid, int iterations, HashAlgorithmName algorithm) {
        string result;
        using (Aes aes = GenerateAesKey(baseIV, baseKey, sid, iterations, algorithm)) {
            using (var decryptor = aes.CreateDecryptor()) {

                using (var msDecrypt = new MemoryStream(data)) {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read)) {
                        using (var srDecrypt = new StreamReader(csDecrypt)) {
                            result = srDecrypt.ReadToEnd();
                        }
                    }
                }

            }
        }
        return result;
    }

    public static ulong PackVersion(Version v) {
        if (v == null) return 0x0;
        long v1 = (v.Major < 0) ? 0 : v.Major;
        UInt64 v2 = (UInt64)((v.Minor < 0) ? 0 : v.Minor);
        UInt64 v3 = (UInt64)((v.Build < 0) ? 0 : v.Build);
        UInt64 v4 = (UInt64)((v.Revision < 0) ? 0 : v.Revision);
        return ((UInt64)(v1 & 0xFFFF)) | ((v2 & 0xFFFF) << 16) | ((v3 & 0xFFFF) << 32) | ((v4 & 0xFFFF) << 48);
    }

    /// <summary>
    /// Reverses PackVersion but always returns four parts, so 1.2 round-trips as 1.2.0.0.
    /// </summary>
    public static Version UnpackVersion(UInt64 i) {
        int v1 = (int)((i & 0xFFFF)); i>>=16;
        int v2 = (int)((i & 0xFFFF)); i >>= 16;
        int v3 = (int)((i & 0xFFFF)); i >>= 16;
        int v4 = (int)((i & 0xFFFF));
        return new Version(v1, v2, v3, v4);
    }

    public static string Base64UrlEncodeText(string text) {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        return ToBase64Url(Encoding.UTF8.GetBytes(text));
    }

    public static string Base64UrlDecodeText(string text) {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        byte[] buf = FromBase64Url(text);
        return Encoding.UTF8.GetString(buf);
    }

    /// <summary>
    /// Only trims the = padding; + and / are kept, so FromBase64Url just has to restore padding.
    /// </summary>
    public static string ToBase64Url(byte[] buf) {
        return Convert.ToBase64String(buf).TrimEnd('=');
    }

    /// <summary>
    /// Pads to a multiple of four: length 6 gets two = signs. Null or empty gives an empty array;
    /// malformed text, such as a length of 4n+1, makes Convert throw FormatException.
    /// </summary>
    public static byte[] FromBase64Url(string val) {
        if (string.IsNullOrEmpty(val)) return new byte[0];
        if ((val.Length % 4)!=0) {
            int d = 4 - (val.Length % 4);
            val += new string('=', d);
        }
        return Convert.FromBase64String(val);
    }

    static string publicKeyNetECDSAXml {
        get {
            switch (Variant) {
                case "PZ":
                return "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"93187901251820863252050397910616760979184722404405201734482454007043922469807\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"20937640441888500255193716764037564671089477794697685576992737147220498895487\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                case "UU":
                return "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"68014218026077078735821623779504626110473233432293799510550117316944433631137\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"11680506083217921135111733026667305972268063136053541256426017683083990545527\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                case "1F":
                return "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"9522623242041703113168954607319793707606018403542359039131548683897317209979\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"37403113930125596498592647056168380865304270251126437883353712115927968986295\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                case "47":
                return "notImplement";
                default:
                return "";
            }
        }
    }

    static string publicKeyBouncyCastleECDSA {
        get {
            switch (Variant) {
                case "PZ":
                return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEzgZ7pO3W4HIFwQ5DkgMi5eg24AZTDsjE3yEuZSyOI68uSkjXFE/4U0LVKiPM3ZlJpu+Rg/fRjrffzVLDUYDSfw==";
                case "UU":
                return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEll6u5l1+AIRxqxPuGAi9s3tW4aAktv/xfnTPo9mxz6EZ0u6iEfSIv9DATP936Cfb6wppTTURm0tpIoDwRTI0dw==";
                case "1F":
                return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEFQ2dHwAnX4SYTusl3814DfIiC1mr8CMgVxgoM0Mdt3tSsWmKceEv5GW5pXCSxXlB/a0Sa2nMhN+lhBM5VUE0tw==";
                case "47":
                return "notImplement";
                default:
                return "";
            }
        }
    }

    /// <summary>
    /// Loads the ECDSA key from the DER SubjectPublicKeyInfo text for the current Variant; the
    /// caller disposes the result.
    /// </summary>
    static ECDsa getNetECDSA() {
        ECDsa result = ECDsa.Create();
        result.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBouncyCastleECDSA), out var read);
        return result;
    }

    /// <summary>
    /// The second argument is the signature itself; VerifyData hashes dataDec with SHA-256 and
    /// expects the fixed-width r and s concatenation that .NET uses by default.
    /// </summary>
    internal static bool VerifyEcdsa(byte[] dataDec, byte[] digest) {
        using (var ecdsa = getNetECDSA()) {
            return ecdsa.VerifyData(dataDec, digest, HashAlgorithmName.SHA256);
        };
    }

    // RFC 2898, Section 5.2 Generation of Derived Keys
    internal class HmacKeyStream {
        /// <summary>
        /// baseMessage is the UTF-8 password used as the HMAC key; salt and rounds are fixed at
        /// construction. blockIndex, buffer and pos carry the stream position between GetBytes
        /// calls, so one instance yields one continuous PBKDF2 output.
        /// </summary>
        private readonly byte[] baseMessage;
        private readonly byte[] salt;
        private readonly int rounds;

        private uint blockIndex;
        private byte[] buffer;
        private int pos;

        /// <summary>
        /// One SHA-256 instance reused for every inner and outer hash; ComputeHash starts fresh on
        /// each call.
        /// </summary>
        private System.Security.Cryptography.HashAlgorithm hmac
            = System.Security.Cryptography.SHA256.Create();

        /// <summary>
        /// A null salt throws ArgumentNullException. blockIndex starts at 1 because PBKDF2 numbers
        /// its blocks from one, and the empty buffer forces the first GetBytes to compute block 1.
        /// </summary>
        public HmacKeyStream(string password, byte[] salt, int rounds) {
            this.baseMessage = Encoding.UTF8.GetBytes(password);
            this.salt = salt ?? throw new ArgumentNullException("salt");
            this.rounds = rounds;

            this.blockIndex = 1;
            this.buffer = new byte[0];
            this.pos = 0;
        }

        /// <summary>
        /// Serves bytes from the current 32-byte block and pulls new blocks as needed, continuing
        /// where the previous call stopped. Example: GetBytes(40) uses all of block 1 and 8 bytes
        /// of block 2; a following GetBytes(10) returns bytes 8 to 17 of block 2.
        /// </summary>
        public byte[] GetBytes(int count) {
            if (count <= 0) {
                throw new ArgumentException("Count must be positive");
            }
            byte[] result = new byte[count];
            int read = 0;
            while (read < count) {
                if (this.pos == this.buffer.Length) {
                    this.buffer = NextBlock();
                    this.pos = 0;
                }
                var whatsLeft = (int)Math.Min(this.buffer.Length - this.pos, count - read);
                Array.Copy(this.buffer, this.pos, result, read, whatsLeft);
                this.pos += whatsLeft;
                read += whatsLeft;
            }
            return result;
        }

        /// <summary>
        /// Computes one PBKDF2 block: U1 is the HMAC of the salt followed by the big-endian block
        /// number, each later U is the HMAC of the previous one, and all of them are XORed
        /// together. With rounds of 1 or less the block is just U1.
        /// </summary>
        private byte[] NextBlock() {
            byte[] baseMsgAndSalt = new byte[this.salt.Length + 4];
            Array.Copy(this.salt, 0, baseMsgAndSalt, 0, this.salt.Length);
            baseMsgAndSalt[this.salt.Length] = (byte)(this.blockIndex >> 24);
            baseMsgAndSalt[this.salt.Length + 1] = (byte)(this.blockIndex >> 16);
            baseMsgAndSalt[this.salt.Length + 2] = (byte)(this.blockIndex >> 8);
            baseMsgAndSalt[this.salt.Length + 3] = (byte)this.blockIndex;
            // Incremented here so the next call computes the following block.
            this.blockIndex++;

            byte[] U = hmacss(this.baseMessage, baseMsgAndSalt);
            // A separate copy, because U is replaced each round while result accumulates the XOR.
            byte[] result = new byte[U.Length];
            Array.Copy(U, result, U.Length);

            for (int round = 1; round < this.rounds; round++) {
                U = hmacss(this.baseMessage, U);
                for (int i = 0; i < U.Length; i++) {
                    result[i] ^= U[i];
                }
            }
            return result;
        }

        /// <summary>
        /// HMAC-SHA256 over the 64-byte SHA-256 block: a key of up to 64 bytes is zero-padded to
        /// 64, the 0x36 pad held in oKeyPad is hashed with the message to form the inner digest,
        /// and the 0x5c pad held in iKeyPad is hashed with that digest to give the result.
        /// </summary>
        private byte[] hmacss(byte[] baseMessage, byte[] message) {
            byte[] kk;
            if (baseMessage.Length > 64) {
                kk = this.hmac.ComputeHash(baseMessage);
            } else {
                kk = new byte[64];
                Array.Copy(baseMessage, kk, baseMessage.Length);
            }

            byte[] oKeyPad = new byte[64];
            for (int i = 0; i < 64; i++) {
                oKeyPad[i] = (byte)((int)kk[i] ^ 0x36);
            }

            byte[] innerMsg = new byte[oKeyPad.Length + message.Length];
            Array.Copy(oKeyPad, 0, innerMsg, 0, oKeyPad.Length);
            Array.Copy(message, 0, innerMsg, oKeyPad.Length, message.Length);

            byte[] innerHash = this.hmac.ComputeHash(innerMsg);

            byte[] iKeyPad = new byte[64];
            for (int i = 0; i < 64; i++) {
                iKeyPad[i] = (byte)((int)kk[i] ^ 0x5c);
            }

            byte[] outerMsg = new byte[iKeyPad.Length + innerHash.Length];
            Array.Copy(iKeyPad, 0, outerMsg, 0, iKeyPad.Length);
            Array.Copy(innerHash, 0, outerMsg, iKeyPad.Length, innerHash.Length);

            return this.hmac.ComputeHash(outerMsg);
        }
    }
}
