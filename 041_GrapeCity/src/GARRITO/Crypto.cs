/*
 * Gathers the cryptographic helpers that license handling in this namespace relies on. They cover
 * SHA-256 hashing rendered as Base32, RSA encryption and signature checks, ECDSA signature checks,
 * AES decryption with keys from a hand-written PBKDF2-HMAC-SHA256, packing of versions into 64-bit
 * numbers, and unpadded Base64. Every RSA and ECDSA operation picks its public key from the static
 * VendorCode, so VendorCode must be set before Encrypt, VerifySign or VerifyEcdsaSign is called.
 * Because VendorCode is shared static state, all callers in the process see the same selection.
 * Key and cipher objects are created fresh for each call and disposed when it ends.
 */
using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Security.Cryptography;
using System.Linq;
using Sha256 = GrapeCity.ActiveReports.Web.Viewer.Internal.Sha256Hash;

namespace GARRITO
{
    internal static class Crypto
    {
        /// <summary>
        /// Selects which embedded public key rsaKey and EcdsaPublicKeyXml return. A value that
        /// matches none of their switch cases leaves the RSA modulus empty and the ECDSA XML an
        /// empty string.
        /// </summary>
        public static string VendorCode
        {
            get { return vendorCode; }
            set { vendorCode = value; }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of data with SHA-256 and renders the digest in Base32. When limit
        /// is given, only that many leading characters are kept, so Hash(name, 8) yields the
        /// 8-character fingerprint that InstanceData.Format uses. A limit longer than the Base32
        /// text makes Substring throw.
        /// </summary>
        public static string Hash(string data, int? limit = null)
        {
            var builtinKey = Base32.ToBase32(Sha256.ComputeHash(Encoding.UTF8.GetBytes(data)));
            if (limit != null)
                builtinKey = builtinKey.Substring(0, limit.Value);
            return builtinKey;
        }

        /// <summary>
        /// Splits the UTF-8 bytes of data into chunks of groupSize bytes and encrypts each chunk
        /// separately with the vendor RSA public key. The Base32 form of each ciphertext is then
        /// joined with semicolons. For example, 250 bytes with groupSize 100 give chunks of 100,
        /// 100 and 50, which become three groups. groupSize must be positive and small enough for
        /// one RSA block under the chosen padding, or rsa.Encrypt throws. Empty data yields an
        /// empty string.
        /// </summary>
        public static string Encrypt(string data, int groupSize, RSAEncryptionPadding padding)
        {
            var groups = new System.Collections.Generic.List<string>();
            using (var rsa = CreateRSA())
            {
                var bytes = Encoding.UTF8.GetBytes(data).ToList();
                for (var i = 0; i * groupSize < bytes.Count; i++)
                {
                    // The last chunk takes only the bytes that remain, so it can be shorter than
                    // groupSize. The loop condition stops once a chunk has included the final
                    // byte.
                    var length = Math.Min(groupSize, bytes.Count - i * groupSize);
                    var group = rsa.Encrypt(bytes.GetRange(i * groupSize, length).ToArray(), padding);
                    groups.Add(Base32.ToBase32(group));
                }
            }
            return String.Join(";", groups);
        }

        /// <summary>
        /// Returns true only when sign is an RSA PKCS#1 v1.5 signature over the SHA-256 hash of
        /// data, matching the vendor public key chosen by VendorCode.
        /// </summary>
        public static bool VerifySign(byte[] data, byte[] sign)
        {
            using (var rsa = CreateRSA())
            {
                return rsa.VerifyData(data, sign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// Derives the AES IV and key from the iv and key strings through CreateAes, then streams
        /// data through the decryptor and reads the plaintext as text. Aes.Create defaults to CBC
        /// mode with PKCS7 padding, so a wrong key or IV usually fails during padding removal with
        /// a CryptographicException rather than returning text.
        /// </summary>
        public static string Decrypt(byte[] data, string iv, string key, Guid salt, int iterations, HashAlgorithmName hashAlgorithmName)
        {
            using (var aes = CreateAes(iv, key, salt, iterations, hashAlgorithmName))
            {
                using (var transform = aes.CreateDecryptor())
                {
                    using (var ms = new MemoryStream(data))
                    {
                        using (var cryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                        {
                            using (var reader = new StreamReader(cryptoStream))
                            {
                                return reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        public static ulong VersionToNumber(System.Version version)
        {
            if (version == null)
                return 0;
            long major = (ushort)(version.Major < 0 ? 0 : version.Major);
            ulong minor = (ushort)(version.Minor < 0 ? 0 : version.Minor);
            ulong build = (ushort)(version.Build < 0 ? 0 : version.Build);
            ulong revision = (ushort)(version.Revision < 0 ? 0 : version.Revision);
            return
                (ulong)(major & 0xffff) |
           (minor & 0xffff) << (2 * 8) |
           (build & 0xffff) << (4 * 8) |
           (revision & 0xffff) << (6 * 8);
        }

        /// <summary>
        /// Reverses VersionToNumber, so 0x0004000300020001 becomes 1.2.3.4. All four components are
        /// always set, so Build and Revision come back as 0 rather than undefined when their bits
        /// are zero.
        /// </summary>
        public static System.Version NumberToVersion(ulong value)
        {
            return new System.Version(
           (int)(value & 0xffff),
           (int)((value >> (2 * 8)) & 0xffff),
           (int)((value >> (4 * 8)) & 0xffff),
           (int)((value >> (6 * 8)) & 0xffff));
        }

        /// <summary>
        /// Null and empty text both map to an empty string, which is also what TextFromBase64
        /// returns for them, so the pair never produces null.
        /// </summary>
        public static string ToBase64(string text)
        {
            if (String.IsNullOrEmpty(text))
                return String.Empty;
            return ToBase64(Encoding.UTF8.GetBytes(text));
        }

        public static string TextFromBase64(string base64)
        {
            if (String.IsNullOrEmpty(base64))
                return String.Empty;
            var bytes = FromBase64(base64);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Trims the trailing '=' padding, so one byte becomes "AQ" instead of "AQ==" and the
        /// length need not be a multiple of four. FromBase64 restores the padding before decoding.
        /// </summary>
        public static string ToBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd(new[] { '=' });
        }

        /// <summary>
        /// Accepts Base64 with or without padding. Null or empty input yields an empty array rather
        /// than an exception.
        /// </summary>
        public static byte[] FromBase64(string data)
        {
            if (String.IsNullOrEmpty(data))
                return new byte[0];
            // 先根据位移补够 =
            if (data.Length % 4 != 0)
            {
                // Pads up to the next multiple of four; for example, a 6-character input gets 2
                // '=' and becomes 8 characters. An input of length 4n+1 gets 3 and is still
                // rejected by Convert.FromBase64String.
                var padding = 4 - data.Length % 4;
                data += new string('=', padding);
            }
            return Convert.FromBase64String(data);
        }

        /// <summary>
        /// Returns true only if sign is a valid ECDSA signature over the SHA-256 hash of data,
        /// checked against the vendor key that CreateEcdsa builds.
        /// </summary>
        internal static bool VerifyEcdsaSign(byte[] data, byte[] sign)
        {
            using (var ecdsa = CreateEcdsa())
            {
                return ecdsa.VerifyData(data, sign, System.Security.Cryptography.HashAlgorithmName.SHA256);
            }
        }

        #region PRIVATE
        /// <summary>
        /// Builds the RSA public key for the current VendorCode from an embedded Base64 modulus and
        /// a fixed exponent. A code that matches no case leaves the modulus as an empty array.
        /// </summary>
        private static RSAParameters rsaKey
        {
            get
            {
                string modulus = "";
                switch (VendorCode)
                {
                    case "UU":
                        modulus = "uuoVwN/8j+dc5zrn1W/c/ywBQ72bqh7DsOE+wUGQdoZ8PRXmBmE7VWlkys19R7syVi+sgsR/0hK8junTu7HLPZNS3CD6z5L6ozWuWlxUIlUlQTJ+vt7YFwtChf7cEk2jUeVWbNzTyoiCdC27ehKYFayoGMWhMFaFXC4FpdYqZK1C4nPlZbRrTbFIaf8oBvs79NvlqLruz+5pQ6CGr2MG3ZLd/D6OU1gdCTKhw/0DSpd1OXa/Bze6KsGwYr1y8yT7fRM6gDhTIEYjhT3W8GTfyYYv1mNerWFjgR7VWjxR0HTbYc+QnNvmLm4EW+pBiw/AIkS4eRZUOBPJ7APwseqQLQ==";
                        break;
                    case "1F":
                        modulus = "1FiknBAPBiCx6/iWySjA/YVC565sZxLeKpnNy+mabeYdCOgN8aMh3F00FKV03XgO/vcnV7I74EFsDbkJ40+KYhNIBLGO5mCBk8nyBI/DVc2tfBzUXSwBMa7Jlh9evNM8aFRqIFOexSEybs5fNNhcftZI2bvAskRrOaUm/PVvlOVNUZc2DUdBYAW+MzNYjZoLLwnRCEFdzI2ISpqL0NCtlWAD7MaU7Q02IrGs32iravM4xRBRmaIqQtgh+JL3UnBbjIA93WfE+1j8xmoKcBFUsDacFS7oEOeuhq+isDfQrF8gMIgvthNb/CTABgWllfrL93jf0dNLLHO6Rp9HFgYEOQ==";
                        break;
                    case "47":
                        modulus = "47Fr66YXGB1jARfIR7SfKlbJr92AZwZ+7sKpI5eEDkGpEuY5Xxy30wgsOOCfNbgUbdQcukvKPLAsVGgl9iobQEWBG1haAFaAN5slVz3tLReocFvtOAd2ngQUSLFmmmD5PXGpO5V+DMlwBFfZE1AVyolasEg6dbrg3yASHGrLvxv43MpMf3K/hjxiAbk/V37g1SJD5RMe3N48W60CfjzJ7HeV2fXQz2pwscj4v2t4Mg6G9DpqQ8ScR+rzuVrzjK9lxs4yMzh7XA9oxbtXKOpjgxzuqPHg00/WtlIaVbcR+RpwliLOdB0bwcNz/Uzoq1EBQJVz06tETmIFSCMru6ekSQ==";
                        break;
                }

                return new RSAParameters
                {
                    Modulus = Convert.FromBase64String(modulus),
                    Exponent = Convert.FromBase64String("AQAB")
                };
            }
        }

        /// <summary>
        /// Returns the vendor ECDSA public key in the RFC 4050 XML form that CreateEcdsa imports.
        /// Vendor codes not listed return an empty string.
        /// </summary>
        private static string EcdsaPublicKeyXml
        {
            get
            {
                switch (VendorCode)
                {
                    case "PZ":
                        return @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""93187901251820863252050397910616760979184722404405201734482454007043922469807"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""20937640441888500255193716764037564671089477794697685576992737147220498895487"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
                    case "UU":
                        return @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""68014218026077078735821623779504626110473233432293799510550117316944433631137"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""11680506083217921135111733026667305972268063136053541256426017683083990545527"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
                    case "1F":
                        return @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""9522623242041703113168954607319793707606018403542359039131548683897317209979"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""37403113930125596498592647056168380865304270251126437883353712115927968986295"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
                    case "47":
                        return "notImplement";
                }

                return String.Empty;
            }
        }

        private static string EcdsaPublicKey
        {
            get
            {
                switch (VendorCode)
                {
                    case "PZ":
                        return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEzgZ7pO3W4HIFwQ5DkgMi5eg24AZTDsjE3yEuZSyOI68uSkjXFE/4U0LVKiPM3ZlJpu+Rg/fRjrffzVLDUYDSfw==";
                    case "UU":
                        return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEll6u5l1+AIRxqxPuGAi9s3tW4aAktv/xfnTPo9mxz6EZ0u6iEfSIv9DATP936Cfb6wppTTURm0tpIoDwRTI0dw==";
                    case "1F":
                        return "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEFQ2dHwAnX4SYTusl3814DfIiC1mr8CMgVxgoM0Mdt3tSsWmKceEv5GW5pXCSxXlB/a0Sa2nMhN+lhBM5VUE0tw==";
                    case "47":
                        return "notImplement";
                }

                return String.Empty;
            }
        }
        /// <summary>
        /// Backing field for VendorCode. It starts empty, which matches no case in the key
        /// switches.
        /// </summary>
        private static string vendorCode = "";

        /// <summary>
        /// Returns a new RSA object that holds only the public parameters of the vendor key. The
        /// caller owns it and must dispose it, as Encrypt and VerifySign do with using.
        /// </summary>
        private static RSA CreateRSA()
        {
            RSA rsa = RSA.Create();
            rsa.ImportParameters(rsaKey);
            return rsa;
        }

        /// <summary>
        /// Only SHA-256 is accepted; any other hashMethod throws NotSupportedException before
        /// derivation starts. The IV and the key come from two independent derivations, from the iv
        /// and key strings respectively. Both use the 16 bytes of the salt GUID and the same
        /// iteration count. 16 bytes match the AES block size, and a 32-byte key selects AES-256.
        /// </summary>
        private static Aes CreateAes(string iv, string key, Guid salt, int iterations, HashAlgorithmName hashMethod)
        {
            Aes aes = Aes.Create();
            if (hashMethod != HashAlgorithmName.SHA256)
            {
                throw new NotSupportedException();
            }
            var ivGenerator = new Rfc2898DeriveBytesWithSha256(iv, salt.ToByteArray(), iterations);
            var keyGenerator = new Rfc2898DeriveBytesWithSha256(key, salt.ToByteArray(), iterations);
            aes.IV = ivGenerator.GetBytes(16);
            aes.Key = keyGenerator.GetBytes(32);
            return aes;
        }

        /// <summary>
        /// PBKDF2 with HMAC-SHA256. Each 32-byte output block i is the XOR of `iterations` chained
        /// HMAC values, starting from HMAC(password, salt || i). GetBytes hands out this stream of
        /// blocks in order, so successive calls continue where the previous call stopped instead of
        /// restarting.
        /// </summary>
        internal class Rfc2898DeriveBytesWithSha256
        {
            private readonly byte[] _password;
            private readonly byte[] _salt;
            private readonly int _iterations;
            /// <summary>
            /// 1-based index of the next block to derive. It is written into the block input by
            /// ComputeBlock and then advanced.
            /// </summary>
            private uint _block;

            private byte[] _buffer;
            /// <summary>
            /// _buffer holds the most recently derived block, and _bufferPos counts how many of its
            /// bytes have already been handed out.
            /// </summary>
            private int _bufferPos;

            /// <summary>
            /// This single SHA-256 instance serves every hash inside Hmac. HashAlgorithm instances
            /// are not thread-safe, so one generator must not be used from several threads at once.
            /// </summary>
            private HashAlgorithm _hash = SHA256.Create();

            public Rfc2898DeriveBytesWithSha256(string password, byte[] salt, int iterations)
            {
                _password = Encoding.UTF8.GetBytes(password);
                _salt = salt ?? throw new ArgumentNullException(nameof(salt));
                _iterations = iterations;
                _block = 1;
                // An empty buffer at position 0 counts as exhausted, so the first GetBytes call
                // derives block 1.
                _buffer = new byte[0];
                _bufferPos = 0;
            }

            /// <summary>
            /// Copies from the current block and derives the next block whenever the current one
            /// runs out. For example, GetBytes(16) followed by GetBytes(32) returns bytes 0-15 and
            /// then bytes 16-47 of the stream, with the second call spanning blocks 1 and 2. A
            /// count of zero or less throws ArgumentException.
            /// </summary>
            public byte[] GetBytes(int count)
            {
                if (count <= 0)
                {
                    throw new ArgumentException("Count must be positive");
                }
                byte[] result = new byte[count];
                int pos = 0;
                while (pos < count)
                {
                    if (_bufferPos == _buffer.Length)
                    {
                        _buffer = ComputeBlock();
                        _bufferPos = 0;
                    }
                    int length = Math.Min(_buffer.Length - _bufferPos, count - pos);
                    Array.Copy(_buffer, _bufferPos, result, pos, length);
                    _bufferPos += length;
                    pos += length;
                }
                return result;
            }

            private byte[] ComputeBlock()
            {
                // Appends the block index to the salt as four big-endian bytes, so block 1 hashes
                // the salt followed by 00 00 00 01.
                byte[] block = new byte[_salt.Length + 4];
                Array.Copy(_salt, 0, block, 0, _salt.Length);
                block[_salt.Length] = (byte)(_block >> 24);
                block[_salt.Length + 1] = (byte)(_block >> 16);
                block[_salt.Length + 2] = (byte)(_block >> 8);
                block[_salt.Length + 3] = (byte)_block;
                _block++;

                // U1 = HMAC(password, salt || index). Each later round takes the HMAC of the
                // previous digest and XORs it into the result, so iterations = 1 returns U1
                // unchanged.
                byte[] digest = Hmac(_password, block);
                byte[] result = new byte[digest.Length];
                Array.Copy(digest, result, digest.Length);
                for (int i = 1; i < _iterations; i++)
                {
                    digest = Hmac(_password, digest);
                    for (int j = 0; j < digest.Length; j++)
                    {
                        result[j] ^= digest[j];
                    }
                }
                return result;
            }

            /// <summary>
            /// HMAC-SHA256 computed by hand over SHA-256's 64-byte block. A key longer than 64
            /// bytes is hashed first; a shorter one is zero-padded to 64. The result is H((K xor
            /// 0x5c) || H((K xor 0x36) || message)).
            /// </summary>
            private byte[] Hmac(byte[] key, byte[] message)
            {
                byte[] block = key;
                if (key.Length > 64)
                {
                    block = _hash.ComputeHash(key);
                }
                if (block.Length < 64)
                {
                    byte[] padded = new byte[64];
                    Array.Copy(block, padded, block.Length);
                    block = padded;
                }
                byte[] padding1 = new byte[64];
                for (int i = 0; i < 64; i++)
                {
                    padding1[i] = (byte)(block[i] ^ 0x36);
                }
                byte[] input1 = new byte[padding1.Length + message.Length];
                Array.Copy(padding1, 0, input1, 0, padding1.Length);
                Array.Copy(message, 0, input1, padding1.Length, message.Length);
                byte[] result1 = _hash.ComputeHash(input1);

                byte[] padding2 = new byte[padding1.Length];
                for (int i = 0; i < 64; i++)
                {
                    padding2[i] = (byte)(block[i] ^ 0x5c);
                }
                byte[] input2 = new byte[padding2.Length + result1.Length];
                Array.Copy(padding2, 0, input2, 0, padding2.Length);
                Array.Copy(result1, 0, input2, padding2.Length, result1.Length);
                return _hash.ComputeHash(input2);
            }
        }

        /// <summary>
        /// Builds a CNG-backed ECDSA object, which is Windows-only, from the XML key for the
        /// current VendorCode. The caller owns the returned object and disposes it.
        /// </summary>
        private static ECDsa CreateEcdsa()
        {
            var ecdsa = new ECDsaCng();
            ecdsa.FromXmlString(EcdsaPublicKeyXml, ECKeyXmlFormat.Rfc4050);
            return ecdsa;
        }
        #endregion
    }
}
