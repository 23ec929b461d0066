/*
 * Provides licensing helpers. Base32Codec turns bytes into text over a 32-symbol alphabet, filling
 * bits least-significant first, and reads that text back while accepting look-alike letters.
 * LicenseHelper selects public keys by the static VendorCode on every key access, so that code has
 * to be set before any RSA or ECDSA call. Encrypt splits UTF-8 text into groups, encrypts each
 * group with RsaCipher and joins the Base32 results with ';'. VerifySign and VerifyEcdsa check
 * signatures with the vendor's RSA or ECDSA key. Decrypt runs AES with an IV and key that the
 * nested PBKDF2 class derives from strings. Hashing, version packing and unpadded Base64 round out
 * the helpers.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
	using System.Text;
	using System.Collections.Generic;
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Linq;
	using GrapeCity.ActiveReports;

	internal static class Base32Codec {
		/// <summary>
		/// The index of each symbol is its 5-bit value; I, L, O and U are left out.
		/// </summary>
		private static readonly char[] Base32Map = {
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', //9
			'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', //19
			'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'V', 'W', 'X', //29
			'Y', 'Z' //31
		};

		/// <summary>
		/// BitsMask[n] selects bit n counting from the least significant end, so both 8-bit and
		/// 5-bit groups are read and filled low bit first.
		/// </summary>
		private static readonly byte[] BitsMask = {
			0b_1,
			0b_10,
			0b_100,
			0b_1000,
			0b_10000,
			0b_100000,
			0b_1000000,
			0b_10000000
		};

		private static Dictionary<char, char> _base32Replacements = new Dictionary<char, char>() {
			{ 'I', '1' },
			{ 'L', '1' },
			{ 'O', '0' },
			{ 'U', 'V' }
		};

		private static Dictionary<char, char> Base32Replacements { get => _base32Replacements; }

		/// <summary>
		/// This maps each symbol back to its index. It holds uppercase letters only, so any
		/// lowercase letter fails the lookup in FromBase32.
		/// </summary>
		private static Dictionary<char, byte> _base32ReverseMap = Base32Map
			.Select((c, i) => (value: c, i: i))
			.ToDictionary(v => v.value, v => (byte)v.i);

		private static Dictionary<char, byte> Base32ReverseMap { get => _base32ReverseMap; }


		/// <summary>
		/// Example: the single byte 0xFF gives n = 8 and two symbols. Bits 0-4 give 31, which is
		/// 'Z'; bits 5-7 give 7, which is '7'; the result is "Z7".
		/// </summary>
		public static string ToBase32(byte[] bit8Array) {
			var n = bit8Array.Length * 8;
			var bit5Length = n % 5;
			// A final partial group keeps zeros in its unfilled high bits.
			var bit5Array = new byte[n / 5 + (bit5Length > 0 ? 1 : 0)];
			for (int i = 0; i < n; i++) {
				var v = GetBit(bit8Array[i / 8], i % 8);
				bit5Array[i / 5] = SetBit(bit5Array[i / 5], i % 5, v);
			}
			var sb = new StringBuilder();
			for (int i = 0; i < bit5Array.Length; i++) {
				sb.Append(Base32Map[bit5Array[i]]);
			}
			return sb.ToString();
		}

		public static byte[] FromBase32(string text) {
			// Only whole bytes are produced, and leftover bits are dropped. "Z7" gives 10 * 5 / 8
			// = 1 byte, whose bits 0-7 rebuild 0xFF.
			var n = text.Length * 5 / 8;
			var bit8Array = new byte[n];
			var m = n * 8;
			for (int i = 0; i < m; i++) {
				var c = text[i / 5];
				if (Base32Replacements.ContainsKey(c)) {
					c = Base32Replacements[c];
				}
				// A character that is not in the map, even after replacement, throws
				// KeyNotFoundException.
				var v = GetBit(Base32ReverseMap[c], i % 5);
				bit8Array[i / 8] = SetBit(bit8Array[i / 8], i % 8, v);
			}
			return bit8Array;
		}

		/// <summary>
		/// Null or empty input returns an empty string without encoding.
		/// </summary>
		public static string TextToBase32(string text) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			return ToBase32(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Null or empty input returns an empty string without decoding.
		/// </summary>
		public static string TextFromBase32(string base32) {
			if (string.IsNullOrEmpty(base32))
				return string.Empty;
			var bytes = FromBase32(base32);
			return Encoding.UTF8.GetString(bytes);
		}

		private static bool GetBit(byte x, int n) {
			return (x & BitsMask[n]) != 0;
		}
		private static byte SetBit(byte x, int n, bool v) {
			if (v) return (byte)(x | BitsMask[n]);
			return x;
		}

	}

	internal static class LicenseHelper {

		private static string vendorCode = "";
		/// <summary>
		/// The RSA and ECDSA properties read this on each access, so changing it switches keys for
		/// all later calls.
		/// </summary>
		public static string VendorCode { get => vendorCode; set => vendorCode = value; }

		/// <summary>
		/// This is rebuilt on every read. The exponent is the same for all vendor codes, and only
		/// the modulus depends on VendorCode.
		/// </summary>
		private static RsaPublicKey RSAParameters {
			get {
				var modulus = "";
				switch (VendorCode) {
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

				return new RsaPublicKey() { Modulus = Convert.FromBase64String(modulus), Exponent = Convert.FromBase64String("AQAB") };
			}
		}

		/// <summary>
		/// Creates the hash.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		public static string Hash(string data, int? limit = null) {
			// A 32-byte hash gives 256 bits, which becomes 52 Base32 symbols. The limit keeps the
			// first limit symbols, and a limit above 52 throws ArgumentOutOfRangeException.
			var ret = Base32Codec.ToBase32(Sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(data)));
			if (limit != null)
				ret = ret.Substring(0, limit.Value);
			return ret;
		}

		/// <summary>
		/// Each call builds and imports a fresh cipher; callers dispose it with using.
		/// </summary>
		private static RsaCipher GetRsa() {
			var rsa = RsaCipher.Create();
			rsa.ImportParameters(RSAParameters);
			return rsa;
		}

		/// <summary>
		/// Encrypts the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="groupSize">Size of the group.</param>
		/// <returns></returns>
		public static string Encrypt(string data, int groupSize, GARRITO.RSAEncryptionPadding padding) {
			var rns = new List<string>();
			using (var rsa = GetRsa()) {
				var bytes = Encoding.UTF8.GetBytes(data).ToList();

				// Example: 500 bytes with groupSize 200 are encrypted as 200, 200 and 100 bytes,
				// giving three segments. Each group must fit RsaCipher's padding limit, or Encrypt
				// throws. Empty text produces an empty string.
				for (int i = 0; i * groupSize < bytes.Count; i++) {
					var l = Math.Min(groupSize, bytes.Count - i * groupSize);
					byte[] encData = rsa.Encrypt(bytes.GetRange(i * groupSize, l).ToArray(), padding);
					rns.Add(Base32Codec.ToBase32(encData));
				}
			}
			return string.Join(";", rns);
		}

		/// <summary>
		/// Verifies the sign.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="sign">The sign.</param>
		/// <returns></returns>
		public static bool VerifySign(byte[] data, byte[] sign) {
			// The hash and padding are fixed here; RsaCipher rejects any other choice.
			using (var rsa = GetRsa()) {
				return rsa.VerifyData(data, sign, GARRITO.HashAlgorithmName.SHA256, GARRITO.RSASignaturePadding.Pkcs1);
			}
		}

		/// <summary>
		/// The iv and key strings each go through PBKDF2 with the same salt, the 16 bytes of the
		/// Guid, and the same iteration count. This yields a 16-byte IV and a 32-byte key. Only
		/// SHA256 is accepted.
		/// </summary>
		private static GARRITO.Aes CreateAes(string iv, string key, Guid salt, int iterations, GARRITO.HashAlgorithmName hashAlgorithmName) {
			var aes = GARRITO.Aes.Create();
			if (hashAlgorithmName != GARRITO.HashAlgorithmName.SHA256) throw new NotSupportedException();
			var pdb1 = new Pbkdf2KeyDerivation(iv, salt.ToByteArray(), iterations);
			var pdb2 = new Pbkdf2KeyDerivation(key, salt.ToByteArray(), iterations);
			aes.IV = pdb1.GetBytes(16);
			aes.Key = pdb2.GetBytes(32);
			return aes;
		}

		/// <summary>
		/// Decrypts the specified data.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="iv">The iv.</param>
		/// <param name="key">The key.</param>
		/// <param name="salt">The salt.</param>
		/// <param name="iterations">The iterations.</param>
		/// <returns></returns>
		public static string Decrypt(byte[] data, string iv, string key, Guid salt, int iterations, GARRITO.HashAlgorithmName hashAlgorithmName) {
			// Disposal runs innermost first: reader, crypto stream, memory stream, decryptor, then
			// the AES object.
			using (var aes = CreateAes(iv, key, salt, iterations, hashAlgorithmName))
			using (var decryptor = aes.CreateDecryptor()) {
				using (var ms = new MemoryStream(data))
				using (var cs = new GARRITO.CryptoStream(ms, decryptor, GARRITO.CryptoStreamMode.Read))
				using (var streamReader = new StreamReader(cs)) {
					return streamReader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Versions to number.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns></returns>
		public static ulong VersionToNumber(Version version) {
			if (version == null) return 0;
			var major = (long)(version.Major < 0 ? 0 : version.Major);
			var minor = (ulong)(version.Minor < 0 ? 0 : version.Minor);
			var build = (ulong)(version.Build < 0 ? 0 : version.Build);
			var revision = (ulong)(version.Revision < 0 ? 0 : version.Revision);
			return (ulong)(major & 0xFFFF) | ((minor & 0xFFFF) << 16) | ((build & 0xFFFF) << 32) | ((revision & 0xFFFF) << 48);
		}
		/// <summary>
		/// Numbers to version.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static Version NumberToVersion(ulong value) {
			// This reverses VersionToNumber and always yields four parts, so a version 1.2 comes
			// back as 1.2.0.0.
			var major = (int)(value & 0xFFFF);
			var minor = (int)((value >> 16) & 0xFFFF);
			var build = (int)((value >> 32) & 0xFFFF);
			var revision = (int)((value >> 48) & 0xFFFF);
			return new Version(major, minor, build, revision);
		}

		/// <summary>
		/// Texts to base64.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns></returns>
		public static string ToBase64(string text) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			// The result has no trailing '=' because the byte overload trims it.
			return ToBase64(Encoding.UTF8.GetBytes(text));
		}
		/// <summary>
		/// Texts from base64.
		/// </summary>
		/// <param name="base64">The base64.</param>
		/// <returns></returns>
		public static string TextFromBase64(string base64) {
			if (string.IsNullOrEmpty(base64))
				return string.Empty;
			var bytes = FromBase64(base64);
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Texts to base64.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <returns></returns>
		public static string ToBase64(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=');

		/// <summary>
		/// Froms the base64.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns></returns>
		public static byte[] FromBase64(string data) {
			if (string.IsNullOrEmpty(data)) return new byte[0];
			// Trimmed padding is restored. A length of 6 gets two '=' characters, while a length
			// of 5 gets three and then fails in FromBase64String.
			if (data.Length % 4 != 0) {
				var n = 4 - data.Length % 4;
				data += new string('=', n);
			}
			return Convert.FromBase64String(data);
		}

		/// <summary>
		/// The XML public key for the current VendorCode; GetECDSA parses it on every call.
		/// </summary>
		private static string ECDSAParameters {
			get {
				var data = "";
				switch (VendorCode) {
					case "PZ":
						data = @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""93187901251820863252050397910616760979184722404405201734482454007043922469807"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""20937640441888500255193716764037564671089477794697685576992737147220498895487"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
						break;
					case "UU":
						data = @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""68014218026077078735821623779504626110473233432293799510550117316944433631137"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""11680506083217921135111733026667305972268063136053541256426017683083990545527"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
						break;
					case "1F":
						data = @"<ECDSAKeyValue xmlns=""http://www.w3.org/2001/04/xmldsig-more#"">
  <DomainParameters>
    <NamedCurve URN=""urn:oid:1.2.840.10045.3.1.7"" />
  </DomainParameters>
  <PublicKey>
    <X Value=""9522623242041703113168954607319793707606018403542359039131548683897317209979"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
    <Y Value=""37403113930125596498592647056168380865304270251126437883353712115927968986295"" xsi:type=""PrimeFieldElemType"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" />
  </PublicKey>
</ECDSAKeyValue>";
						break;
					case "47":
						data = "notImplement";
						break;
					default:
						data = "";
						break;
				}
				return data;
			}
		}
		private static string ECDSAPublicKey {
			get {
				var data = "";
				switch (VendorCode) {
					case "PZ":
						data = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEzgZ7pO3W4HIFwQ5DkgMi5eg24AZTDsjE3yEuZSyOI68uSkjXFE/4U0LVKiPM3ZlJpu+Rg/fRjrffzVLDUYDSfw==";
						break;
					case "UU":
						data = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEll6u5l1+AIRxqxPuGAi9s3tW4aAktv/xfnTPo9mxz6EZ0u6iEfSIv9DATP936Cfb6wppTTURm0tpIoDwRTI0dw==";
						break;
					case "1F":
						data = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEFQ2dHwAnX4SYTusl3814DfIiC1mr8CMgVxgoM0Mdt3tSsWmKceEv5GW5pXCSxXlB/a0Sa2nMhN+lhBM5VUE0tw==";
						break;
					case "47":
						data = "notImplement";
						break;
					default:
						data = "";
						break;
				}
				return data;
			}
		}

		/// <summary>
		/// ECDsaCng is a Windows CNG type. The key is loaded in the RFC 4050 XML format from
		/// ECDSAParameters.
		/// </summary>
		private static ECDsa GetECDSA() {
			var ecdsa = new ECDsaCng();
			ecdsa.FromXmlString(ECDSAParameters, ECKeyXmlFormat.Rfc4050);
			return ecdsa;
		}

		/// <summary>
		/// The bytes passed as publicKey are the signed message checked against sign, using SHA-256
		/// and the vendor key.
		/// </summary>
		internal static bool VerifyEcdsa(byte[] publicKey, byte[] sign) {
			using (ECDsa ecDsa = GetECDSA()) {
				return ecDsa.VerifyData(publicKey, sign, HashAlgorithmName.SHA256);
			}
		}

		/// <summary>
		/// Computes PBKDF2 with HMAC-SHA256 by hand. The object is stateful: each GetBytes call
		/// continues the same output stream, which is why CreateAes uses a separate instance for
		/// the IV and the key.
		/// </summary>
		internal class Pbkdf2KeyDerivation
		{
			private readonly byte[] _password;
			private readonly byte[] _salt;
			private readonly int _iterations;

			/// <summary>
			/// _block is the 1-based PBKDF2 block index, _buffer holds the current 32-byte block,
			/// and _startIndex is the next unread byte.
			/// </summary>
			private uint _block;
			private byte[] _buffer;
			private int _startIndex;

			private HashAlgorithm _hashAlgorithm = SHA256.Create();

			public Pbkdf2KeyDerivation(string password, byte[] salt, int iterations)
			{
				_password = Encoding.UTF8.GetBytes(password);
				_salt = salt ?? throw new ArgumentNullException(nameof(salt));
				_iterations = iterations;
				_block = 1;
				_buffer = new byte[0];
				_startIndex = 0;
			}

			public byte[] GetBytes(int count)
			{
				if (count <= 0)
				{
					throw new ArgumentException("Count must be positive");
				}

				byte[] result = new byte[count];
				int resultIndex = 0;

				while (resultIndex < count)
				{
					// The buffer starts empty, so the first call computes block 1. For example,
					// GetBytes(16) followed by GetBytes(32) returns stream bytes 0-15 and then
					// 16-47.
					if (_startIndex == _buffer.Length)
					{
						_buffer = Calculate();
						_startIndex = 0;
					}

					int bytesToCopy = Math.Min(_buffer.Length - _startIndex, count - resultIndex);
					Array.Copy(_buffer, _startIndex, result, resultIndex, bytesToCopy);

					_startIndex += bytesToCopy;
					resultIndex += bytesToCopy;
				}

				return result;
			}

			private byte[] Calculate()
			{
				// U1 = HMAC(password, salt || block index), with the index written big-endian.
				byte[] saltedBlock = new byte[_salt.Length + 4];
				Array.Copy(_salt, 0, saltedBlock, 0, _salt.Length);
				saltedBlock[_salt.Length] = (byte)(_block >> 24);
				saltedBlock[_salt.Length + 1] = (byte)(_block >> 16);
				saltedBlock[_salt.Length + 2] = (byte)(_block >> 8);
				saltedBlock[_salt.Length + 3] = (byte)(_block);
				_block++;

				byte[] hmac = ComputeHmac(_password, saltedBlock);
				byte[] result = new byte[hmac.Length];
				Array.Copy(hmac, result, hmac.Length);

				// The result is T = U1 xor U2 xor ... xor Uc; an iteration count of 1 or less
				// leaves just U1.
				for (int i = 1; i < _iterations; i++)
				{
					hmac = ComputeHmac(_password, hmac);
					for (int j = 0; j < hmac.Length; j++)
					{
						result[j] ^= hmac[j];
					}
				}

				return result;
			}

			private byte[] ComputeHmac(byte[] key, byte[] data)
			{
				// Keys longer than the 64-byte SHA-256 block are hashed first, and shorter keys
				// are zero-padded to 64 bytes.
				byte[] keyBytes = key.Length > 64 ? _hashAlgorithm.ComputeHash(key) : key;
				byte[] k = new byte[64];
				Array.Copy(keyBytes, k, keyBytes.Length);

				byte[] ipad = new byte[64];
				for (int i = 0; i < 64; i++)
				{
					// The inner hash is H((K xor 0x36) || data).
					ipad[i] = (byte)(k[i] ^ 0x36);
				}

				byte[] concatenated = new byte[ipad.Length + data.Length];
				Array.Copy(ipad, 0, concatenated, 0, ipad.Length);
				Array.Copy(data, 0, concatenated, ipad.Length, data.Length);
				byte[] hashed = _hashAlgorithm.ComputeHash(concatenated);

				byte[] opad = new byte[64];
				for (int i = 0; i < 64; i++)
				{
					// The outer hash is H((K xor 0x5c) || inner hash), which gives the HMAC.
					opad[i] = (byte)(k[i] ^ 0x5c);
				}

				concatenated = new byte[opad.Length + hashed.Length];
				Array.Copy(opad, 0, concatenated, 0, opad.Length);
				Array.Copy(hashed, 0, concatenated, opad.Length, hashed.Length);
				return _hashAlgorithm.ComputeHash(concatenated);
			}
		}
	}
}
