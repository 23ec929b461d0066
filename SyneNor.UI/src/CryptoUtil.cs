/*
 * Holds the client's public-key and encoding helpers. A process-wide KeyVariant selects which
 * embedded RSA modulus and ECDSA public key are used, so it must be set before any encryption or
 * verification runs. RsaEncryptChunks splits UTF-8 text into chunks, RSA-encrypts each chunk with
 * the selected key and joins the Base32 ciphertexts with semicolons, while VerifyRsa and
 * VerifyEcdsa check SHA-256 signatures against the same variant's keys. DecryptAesToString derives
 * an AES key and IV with PBKDF2 from a password, a session id and a GUID salt. The remaining
 * members pack versions into 64 bits, produce unpadded Base64 and truncated Base32 hashes, and
 * Pbkdf2Generator streams PBKDF2-HMAC-SHA256 output on demand.
 */
using System;
using System.Linq;
using ECDsa = System.Security.Cryptography.ECDsa;
using HashAlgorithmName = System.Security.Cryptography.HashAlgorithmName;
using RSA = System.Security.Cryptography.RSA;
using RSAEncryptionPadding = System.Security.Cryptography.RSAEncryptionPadding;
using RSAParameters = System.Security.Cryptography.RSAParameters;
using RSASignaturePadding = System.Security.Cryptography.RSASignaturePadding;
using SHA256 = System.Security.Cryptography.SHA256;

/// <summary>
///     Provides the cryptographic helpers used by the client.
/// </summary>
internal static class CryptoUtil
{
    /// <summary>
    ///     Gets the public key.
    /// </summary>
    private static RSAParameters PublicKey
    {
        get
        {
            string mod = "";
            string CA = CA_false_String;
            // The getter rebuilds the parameters on every read, so the variant in force at the
            // moment CreateRSA runs decides the key; each recognised variant supplies its own
            // modulus, and all of them share one exponent.
            switch (CA)
            {
                case "PZ":
                    mod = "pzTu1xbdHs+RMhR9C/nQ7d/zXJa5abChsPNkDouPqG7UOJVDP135rDNfKetvH6Bm+w4qxx3FqfSUJad3PQoAv+VJiih/9d85WCBURsvW0qJ1liz9P5pnHa7oZJ4WBKXIzl+Q75TJCaiYp9GlZQR9ZossMeTQjS04JlCcEOVmr/wZ0v2r4A1RxUvX24itwfbc+mOsXsqTomfVGj0dlUcl7wT0X9Ylosp9Ew7iwyzGt+ptqBr3WdSM+pkK9ZyQz9tdMIsGyh0H21TEEREUPSMMqpmjwynuweWQMws7nFOjJaS/FF/6cRQyzZzH66xyHoNIHekO01i68PpGRFdXxo36TQ==";
                    break;
                case "UU":
                    mod = "uuoVwN/8j+dc5zrn1W/c/ywBQ72bqh7DsOE+wUGQdoZ8PRXmBmE7VWlkys19R7syVi+sgsR/0hK8junTu7HLPZNS3CD6z5L6ozWuWlxUIlUlQTJ+vt7YFwtChf7cEk2jUeVWbNzTyoiCdC27ehKYFayoGMWhMFaFXC4FpdYqZK1C4nPlZbRrTbFIaf8oBvs79NvlqLruz+5pQ6CGr2MG3ZLd/D6OU1gdCTKhw/0DSpd1OXa/Bze6KsGwYr1y8yT7fRM6gDhTIEYjhT3W8GTfyYYv1mNerWFjgR7VWjxR0HTbYc+QnNvmLm4EW+pBiw/AIkS4eRZUOBPJ7APwseqQLQ==";
                    break;
                case "1F":
                    mod = "1FiknBAPBiCx6/iWySjA/YVC565sZxLeKpnNy+mabeYdCOgN8aMh3F00FKV03XgO/vcnV7I74EFsDbkJ40+KYhNIBLGO5mCBk8nyBI/DVc2tfBzUXSwBMa7Jlh9evNM8aFRqIFOexSEybs5fNNhcftZI2bvAskRrOaUm/PVvlOVNUZc2DUdBYAW+MzNYjZoLLwnRCEFdzI2ISpqL0NCtlWAD7MaU7Q02IrGs32iravM4xRBRmaIqQtgh+JL3UnBbjIA93WfE+1j8xmoKcBFUsDacFS7oEOeuhq+isDfQrF8gMIgvthNb/CTABgWllfrL93jf0dNLLHO6Rp9HFgYEOQ==";
                    break;
                case "47":
                    mod = "47Fr66YXGB1jARfIR7SfKlbJr92AZwZ+7sKpI5eEDkGpEuY5Xxy30wgsOOCfNbgUbdQcukvKPLAsVGgl9iobQEWBG1haAFaAN5slVz3tLReocFvtOAd2ngQUSLFmmmD5PXGpO5V+DMlwBFfZE1AVyolasEg6dbrg3yASHGrLvxv43MpMf3K/hjxiAbk/V37g1SJD5RMe3N48W60CfjzJ7HeV2fXQz2pwscj4v2t4Mg6G9DpqQ8ScR+rzuVrzjK9lxs4yMzh7XA9oxbtXKOpjgxzuqPHg00/WtlIaVbcR+RpwliLOdB0bwcNz/Uzoq1EBQJVz06tETmIFSCMru6ekSQ==";
                    break;
            }
            // Only the modulus and exponent are filled in, so the resulting RSA object can encrypt
            // and verify but never decrypt or sign.
            return new RSAParameters
            {
                Modulus = Convert.FromBase64String(mod),
                Exponent = Convert.FromBase64String("AQAB")
            };
        }
    }

    /// <summary>
    /// Shared static state read by PublicKey, aes_shared_key and aes_shared_pem, and written only
    /// through KeyVariant.
    /// </summary>
    private static string CA_false_String { get; set; } = "";

    /// <summary>
    /// Selects the key set ("PZ", "UU", "1F" or "47" are the cases handled) and is also written
    /// into every formatted token by TokenFormatter, so the receiver can tell which key was used.
    /// </summary>
    public static string KeyVariant
    {
        get
        {
            return CA_false_String;
        }
        set
        {
            CA_false_String = value;
        }
    }

    /// <summary>
    ///     Hashes the specified string.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <param name="n">The length of result.</param>
    /// <returns>The Base32 encoded SHA-256 hash, cut to the given length.</returns>
    public static string HashPrefix(string str, int? n = null)
    {
        // The input is hashed as UTF-8, so a null str throws here.
        var sbytes = System.Text.Encoding.UTF8.GetBytes(str);
        using (var sha256 = SHA256.Create())
        {
            var hash = sha256.ComputeHash(sbytes);
            // A SHA-256 hash is 32 bytes, or 256 bits, which Base32.Encode turns into 256 / 5 = 51
            // full groups plus one leftover bit, giving 52 characters.
            string b32 = Base32.Encode(hash);
            // With no n the full 52 characters are returned; an n above 52 or below zero makes
            // Substring throw ArgumentOutOfRangeException.
            if (n.HasValue)
            {
                b32 = b32.Substring(0, n.Value);
            }
            return b32;
        }
    }

    /// <summary>
    ///     Creates the RSA.
    /// </summary>
    /// <returns>The RSA.</returns>
    private static RSA CreateRSA()
    {
        // The caller owns the returned object and must dispose it, as both callers here do with
        // using.
        var rsa = RSA.Create();
        rsa.ImportParameters(PublicKey);
        return rsa;
    }

    /// <summary>
    ///     Encrypts the specified string.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <param name="blockSize">Size of the block.</param>
    /// <param name="padding">The padding.</param>
    public static string RsaEncryptChunks(string str, int blockSize, RSAEncryptionPadding padding)
    {
        var results = new System.Collections.Generic.List<string>();
        using (var rsa = CreateRSA())
        {
            // The text is split by UTF-8 bytes rather than by characters, so a multi-byte
            // character can be cut across two chunks; the receiver has to decrypt and join all the
            // chunks before decoding the text.
            var bytes = System.Text.Encoding.UTF8.GetBytes(str).ToList();
            // For example, 200 bytes with blockSize 80 give chunks of 80, 80 and 40 bytes; an
            // empty string gives no chunks and the method returns an empty string. blockSize must
            // be positive for the loop to end.
            for (int i = 0; (i * blockSize) < bytes.Count; i++)
            {
                int sz = Math.Min(blockSize, bytes.Count - (i * blockSize));
                // A chunk longer than the key size and padding allow makes Encrypt throw, so
                // blockSize has to suit the padding that is passed in.
                var rs = rsa.Encrypt(bytes.GetRange(i * blockSize, sz).ToArray(), padding);
                results.Add(Base32.Encode(rs));
            }
        }
        // The Base32 alphabet has no semicolon, so it splits the chunks without ambiguity.
        return string.Join(";", results);
    }

    /// <summary>
    ///     Verifies the specified data.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="sig">The sig.</param>
    /// <returns>True if the signature is valid.</returns>
    public static bool VerifyRsa(byte[] data, byte[] sig)
    {
        using (var rsa = CreateRSA())
        {
            // The signature must be PKCS#1 v1.5 over a SHA-256 hash of data, made with the private
            // key that matches the current variant; a mismatch returns false instead of throwing.
            return rsa.VerifyData(data, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    /// <summary>
    ///     Generates a symmetric AES algorithm using PBKDF2
    /// </summary>
    /// <param name="sessionId">The session identifier</param>
    /// <param name="pswd">The password</param>
    /// <param name="salt">The salt</param>
    /// <param name="iterations">The number of iterations</param>
    /// <param name="algorithm">The hashing algorithm</param>
    /// <returns>The AES algorithm.</returns>
    private static System.Security.Cryptography.Aes GetInternalAesKey(string sessionId, string pswd, System.Guid salt, int iterations, HashAlgorithmName algorithm)
    {
        // IV from the session ID, key from the password
        var aes = System.Security.Cryptography.Aes.Create();
        // Both derivations use the same salt bytes, so the same session id and salt always produce
        // the same 16-byte IV.
        aes.IV = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(sessionId, salt.ToByteArray(), iterations, algorithm, 16);
        // The 32-byte key selects AES-256.
        aes.Key = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(pswd, salt.ToByteArray(), iterations, algorithm, 32);
        return aes;
    }

    /// <summary>
    ///     Decrypt a AES-256 encrypted string using shared key and session id
    /// </summary>
    /// <returns>Returns a plain-text string on success</returns>
    public static string DecryptAesToString(byte[] msgBytes, string sessionId, string pswd, System.Guid salt, int iterations, HashAlgorithmName algorithm)
    {
        string msg;
        // The Aes defaults are used here (CBC mode with PKCS7 padding), so the sender must encrypt
        // with the same mode, key and IV.
        using (var aes = GetInternalAesKey(sessionId, pswd, salt, iterations, algorithm))
        {
            using (var decryptor = aes.CreateDecryptor())
            {
                using (var ms = new System.IO.MemoryStream(msgBytes))
                {
                    using (var cs = new System.Security.Cryptography.CryptoStream(ms, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (var reader = new System.IO.StreamReader(cs))
                        {
                            // StreamReader decodes the plaintext as UTF-8 by default. A wrong
                            // password, session id, salt or iteration count usually makes the
                            // final padding check throw a CryptographicException, or otherwise
                            // yields unreadable text.
                            msg = reader.ReadToEnd();
                        }
                    }
                }
            }
        }
        return msg;
    }

    /// <summary>
    ///     Packs a version into a ulong, 16 bits per component.
    /// </summary>
    /// <returns>Returns a ulong type version number.</returns>
    public static ulong VersionToUInt64(System.Version version)
    {
        // A null version maps to 0, which UInt64ToVersion turns back into 0.0.0.0.
        if (version == null)
        {
            return 0;
        }
        var _major = version.Major < 0 ? 0 : version.Major;
        var _minor = version.Minor < 0 ? 0 : version.Minor;
        var _build = version.Build < 0 ? 0 : version.Build;
        var _revision = version.Revision < 0 ? 0 : version.Revision;
        return (ulong)(_major & 0xFFFF) | ((ulong)(_minor & 0xFFFF) << 16) | ((ulong)(_build & 0xFFFF) << 32) | ((ulong)(_revision & 0xFFFF) << 48);
    }

    /// <summary>
    ///     Unpacks a version from a ulong, 16 bits per component.
    /// </summary>
    /// <returns>Returns a System.Version type version number.</returns>
    public static System.Version UInt64ToVersion(ulong version)
    {
        // Reverses VersionToUInt64 and always yields four components, so a two-part version comes
        // back with zeros for build and revision.
        return new System.Version((int)(version & 0xFFFF), (int)((version >> 16) & 0xFFFF), (int)((version >> 32) & 0xFFFF), (int)((version >> 48) & 0xFFFF));
    }

    /// <summary>
    ///     Encodes a string as UTF-8 Base64
    ///     <remarks>Removed the padding character '=' at the end</remarks>
    /// </summary>
    /// <returns>Returns a Base64 string.</returns>
    public static string Base64Encode(string orgdata)
    {
        if (string.IsNullOrEmpty(orgdata))
        {
            return string.Empty;
        }
        // Delegates to the byte overload, so the result carries no trailing '=' characters.
        return Base64Encode(System.Text.Encoding.UTF8.GetBytes(orgdata));
    }

    /// <summary>
    ///     Decodes a UTF-8 string from Base64 without padding
    /// </summary>
    /// <returns>Returns the decoded string.</returns>
    public static string Base64Decode(string orgdata)
    {
        if (string.IsNullOrEmpty(orgdata))
        {
            return string.Empty;
        }
        // Base64DecodeBytes restores any padding that was stripped; characters outside the Base64
        // alphabet make it throw FormatException.
        var bytes = Base64DecodeBytes(orgdata);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    ///     Converting the bytes array to Base64
    ///     <remarks>Removed the padding character '=' at the end</remarks>
    /// </summary>
    /// <returns>Returns a Base64 string.</returns>
    public static string Base64Encode(byte[] utf8data)
    {
        // For example, one byte encodes to four characters ending in "==", which are trimmed to
        // two.
        return Convert.ToBase64String(utf8data).TrimEnd('=');
    }

    /// <summary>
    ///     Converting the bytes array from Base64
    ///     <remarks>Restores the padding character '=' at the end</remarks>
    /// </summary>
    /// <returns>Returns the decoded bytes.</returns>
    public static byte[] Base64DecodeBytes(string orgdata)
    {
        if (string.IsNullOrEmpty(orgdata))
        {
            return new byte[0];
        }
        // The expected padding follows from the length modulo 4: a remainder of 2 gets "==" and a
        // remainder of 3 gets "=". A remainder of 1 gets "===", which FromBase64String rejects
        // with FormatException.
        if ((orgdata.Length % 4) != 0)
        {
            var npad = 4 - (orgdata.Length % 4);
            orgdata += new string('=', npad);
        }
        return Convert.FromBase64String(orgdata);
    }

    /// <summary>
    ///     The ECDSA public key as XML
    /// </summary>
    private static string aes_shared_key
    {
        get
        {
            string result;
            // Maps the same variants as PublicKey to an XML description of an ECDSA public key;
            // "47" and unknown variants return placeholder text instead of a key.
            switch (KeyVariant)
            {
                case "PZ":
                    result = "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"93187901251820863252050397910616760979184722404405201734482454007043922469807\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"20937640441888500255193716764037564671089477794697685576992737147220498895487\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                    break;
                case "UU":
                    result = "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"68014218026077078735821623779504626110473233432293799510550117316944433631137\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"11680506083217921135111733026667305972268063136053541256426017683083990545527\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                    break;
                case "1F":
                    result = "<ECDSAKeyValue xmlns=\"http://www.w3.org/2001/04/xmldsig-more#\">\r\n  <DomainParameters>\r\n    <NamedCurve URN=\"urn:oid:1.2.840.10045.3.1.7\" />\r\n  </DomainParameters>\r\n  <PublicKey>\r\n    <X Value=\"9522623242041703113168954607319793707606018403542359039131548683897317209979\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n    <Y Value=\"37403113930125596498592647056168380865304270251126437883353712115927968986295\" xsi:type=\"PrimeFieldElemType\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />\r\n  </PublicKey>\r\n</ECDSAKeyValue>";
                    break;
                case "47":
                    result = "notImplement";
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    ///     The ECDSA public key as Base64 SubjectPublicKeyInfo
    /// </summary>
    private static string aes_shared_pem
    {
        get
        {
            string result;
            // Holds each variant's ECDSA public key as Base64-encoded SubjectPublicKeyInfo, which
            // CreateECDSA imports.
            switch (KeyVariant)
            {
                case "PZ":
                    result = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEzgZ7pO3W4HIFwQ5DkgMi5eg24AZTDsjE3yEuZSyOI68uSkjXFE/4U0LVKiPM3ZlJpu+Rg/fRjrffzVLDUYDSfw==";
                    break;
                case "UU":
                    result = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEll6u5l1+AIRxqxPuGAi9s3tW4aAktv/xfnTPo9mxz6EZ0u6iEfSIv9DATP936Cfb6wppTTURm0tpIoDwRTI0dw==";
                    break;
                case "1F":
                    result = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEFQ2dHwAnX4SYTusl3814DfIiC1mr8CMgVxgoM0Mdt3tSsWmKceEv5GW5pXCSxXlB/a0Sa2nMhN+lhBM5VUE0tw==";
                    break;
                case "47":
                    result = "notImplement";
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }
    }

    /// <summary>
    ///     Create Elliptic Curve DSA
    /// </summary>
    private static ECDsa CreateECDSA()
    {
        var ecdsa = ECDsa.Create();
        // Only a public key is imported, so the object can verify but not sign; the caller
        // disposes it.
        ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(aes_shared_pem), out _);
        return ecdsa;
    }

    /// <summary>
    ///     Verifies the ECDSA data.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="sig">The sig.</param>
    internal static bool VerifyEcdsa(byte[] data, byte[] sig)
    {
        using (var ecdsa = CreateECDSA())
        {
            // ECDsa.VerifyData expects the signature in the fixed-length r-then-s form by default,
            // not DER, and returns false on a mismatch.
            return ecdsa.VerifyData(data, sig, HashAlgorithmName.SHA256);
        }
    }

    /// <summary>
    /// Produces PBKDF2 output with HMAC-SHA256 as the pseudo-random function, one 32-byte block at
    /// a time. Each instance owns one SHA256 object that every HMAC step reuses.
    /// </summary>
    internal class Pbkdf2Generator
    {
        private readonly byte[] PblBytes;
        private readonly byte[] SltBytes;
        private readonly int IterateLoops;

        /// <summary>
        /// state is the 1-based block index of the next block to derive; buffer holds the current
        /// block and offset the next unread byte in it.
        /// </summary>
        private uint state;
        private byte[] buffer;
        private int offset;

        private readonly System.Security.Cryptography.HashAlgorithm sha;

        public Pbkdf2Generator(string pswd, byte[] salt, int iterations)
        {
            PblBytes = System.Text.Encoding.UTF8.GetBytes(pswd);
            SltBytes = salt ?? throw new ArgumentNullException(nameof(salt));
            IterateLoops = iterations;
            state = 1;
            // An empty buffer with offset 0 makes the first ReadBytes call derive block 1 at once.
            buffer = new byte[0];
            offset = 0;
            sha = SHA256.Create();
        }

        /// <summary>
        /// Successive calls continue the same output stream. For example, ReadBytes(40) copies
        /// block 1 (32 bytes) plus 8 bytes of block 2, leaving offset at 8; a following
        /// ReadBytes(24) then uses the rest of block 2 without deriving a new block.
        /// </summary>
        public byte[] ReadBytes(int num)
        {
            if (num <= 0)
            {
                throw new ArgumentException("Count must be positive");
            }
            byte[] result = new byte[num];
            int j = 0;
            while (j < num)
            {
                if (offset == buffer.Length)
                {
                    buffer = Pbkdf2();
                    offset = 0;
                }
                int count = Math.Min(buffer.Length - offset, num - j);
                Array.Copy(buffer, offset, result, j, count);
                offset += count;
                j += count;
            }
            return result;
        }

        private byte[] Pbkdf2()
        {
            byte[] block = new byte[SltBytes.Length + sizeof(uint)];
            Array.Copy(SltBytes, 0, block, 0, SltBytes.Length);
            // The block index is appended to the salt as a 4-byte big-endian number, then advanced
            // so the next call derives the following block.
            block[SltBytes.Length] = (byte)(state >> 24);
            block[SltBytes.Length + 1] = (byte)(state >> 16);
            block[SltBytes.Length + 2] = (byte)(state >> 8);
            block[SltBytes.Length + 3] = (byte)state;
            state++;
            byte[] rs = HmacSha256(PblBytes, block);
            byte[] result = new byte[rs.Length];
            Array.Copy(rs, result, rs.Length);
            // The first HMAC result counts as iteration 1, so any IterateLoops of 1 or less
            // returns it unchanged; each further round hashes the previous result and XORs it into
            // the total.
            for (int i = 1; i < IterateLoops; i++)
            {
                rs = HmacSha256(PblBytes, rs);
                for (int j = 0; j < rs.Length; j++)
                {
                    result[j] = (byte)(result[j] ^ rs[j]);
                }
            }
            return result;
        }

        private byte[] HmacSha256(byte[] key, byte[] block)
        {
            byte[] hashkey;
            // HMAC pads keys to SHA-256's 64-byte block size, and longer keys are first hashed
            // down to 32 bytes and then zero-padded.
            if (key.Length > 64)
            {
                byte[] hashedKey = sha.ComputeHash(key);
                hashkey = new byte[64];
                Array.Copy(hashedKey, hashkey, hashedKey.Length);
            }
            else
            {
                hashkey = new byte[64];
                Array.Copy(key, hashkey, key.Length);
            }
            var iPad = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                // The inner hash covers the key XOR 0x36 followed by the message.
                iPad[i] = (byte)(hashkey[i] ^ 0x36);
            }
            byte[] iPadWithMessage = new byte[iPad.Length + block.Length];
            Array.Copy(iPad, 0, iPadWithMessage, 0, iPad.Length);
            Array.Copy(block, 0, iPadWithMessage, iPad.Length, block.Length);
            var h1 = sha.ComputeHash(iPadWithMessage);
            var oPad = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                // The outer hash covers the key XOR 0x5C followed by the inner hash, giving the
                // 32-byte HMAC value.
                oPad[i] = (byte)(hashkey[i] ^ 0x5C);
            }
            byte[] oPadWithHash = new byte[oPad.Length + h1.Length];
            Array.Copy(oPad, 0, oPadWithHash, 0, oPad.Length);
            Array.Copy(h1, 0, oPadWithHash, oPad.Length, h1.Length);
            return sha.ComputeHash(oPadWithHash);
        }
    }
}
