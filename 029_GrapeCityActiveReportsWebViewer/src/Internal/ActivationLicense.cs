using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GARRITO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class ActivationLicense
	{
		private string schema;

		private Guid productId;

		private string maskedSerialKey;

		private Version targetVersion;

		private string features;

		private string extraData;

		private ActivationOptions activationParameters;

		private Guid activationCode;

		private InstancePolicy instancePolicy;

		private string passwordPrefix;

		private int instanceIndex;

		private string part1;

		private string part2;

		public string Schema
		{
			get
			{
				return this.schema;
			}
			set
			{
				this.schema = value;
			}
		}

		public Guid ProductId
		{
			get
			{
				return this.productId;
			}
			set
			{
				this.productId = value;
			}
		}

		public string MaskedSerialKey
		{
			get
			{
				return this.maskedSerialKey;
			}
			set
			{
				this.maskedSerialKey = value;
			}
		}

		public Version TargetVersion
		{
			get
			{
				return this.targetVersion;
			}
			set
			{
				this.targetVersion = value;
			}
		}

		public string Features
		{
			get
			{
				return this.features;
			}
			set
			{
				this.features = value;
			}
		}

		public string ExtraData
		{
			get
			{
				return this.extraData;
			}
			set
			{
				this.extraData = value;
			}
		}

		public ActivationOptions ActivationParameters
		{
			get
			{
				return this.activationParameters;
			}
			set
			{
				this.activationParameters = value;
			}
		}

		public Guid ActivationCode
		{
			get
			{
				return this.activationCode;
			}
			set
			{
				this.activationCode = value;
			}
		}

		public InstancePolicy InstancePolicy
		{
			get
			{
				return this.instancePolicy;
			}
			set
			{
				this.instancePolicy = value;
			}
		}

		public string PasswordPrefix
		{
			get
			{
				return this.passwordPrefix;
			}
			set
			{
				this.passwordPrefix = value;
			}
		}

		public int InstanceIndex
		{
			get
			{
				return this.instanceIndex;
			}
			set
			{
				this.instanceIndex = value;
			}
		}

		public string Part1
		{
			get
			{
				return this.part1;
			}
			set
			{
				this.part1 = value;
			}
		}

		public string Part2
		{
			get
			{
				return this.part2;
			}
			set
			{
				this.part2 = value;
			}
		}

		/// <summary>
		/// Reads an activation package: a header line naming the schema and serial key, one signed
		/// license line, then the date password lines. Any exception after the header yields
		/// LocalPackageError, and license stays null unless the L2 path sets it.
		/// </summary>
		internal static ActivationResult ActivateFromStream(StreamReader reader, string serialKey, string password, int mixIndex, InstanceInfo instance, out ActivationLicense license)
		{
			license = null;
			ActivationResult result = ReadHeader(reader, serialKey, out string schema);
			if (result != ActivationResult.OK)
			{
				return result;
			}
			try
			{
				// Only the L2 schema is handled; any other schema in a well-formed header is
				// rejected here.
				return (schema == "L2") ? ActivateL2(reader, serialKey, password, mixIndex, instance, out license) : ActivationResult.LocalPackageInvalidSchema;
			}
			catch
			{
				return ActivationResult.LocalPackageError;
			}
		}

		/// <summary>
		/// The header must be exactly "schema:key" with a non-empty key. The schema is upper-cased,
		/// so "l2" is accepted as "L2".
		/// </summary>
		private static ActivationResult ReadHeader(StreamReader reader, string serialKey, out string schema)
		{
			schema = "";
			string[] array = reader.ReadLine()?.Split(new char[1]
			{
				':'
			});
			if (array == null || array.Length != 2)
			{
				return ActivationResult.LocalPackageInvalidSchema;
			}
			schema = array[0];
			string packageKey = array[1];
			if (string.IsNullOrEmpty(packageKey))
			{
				return ActivationResult.LocalPackageInvalidSchema;
			}
			schema = schema.ToUpperInvariant();
			// Both keys are normalised the same way before the ordinal compare, so differences in
			// formatting alone do not cause a mismatch. The return value of the formatting call is
			// ignored here.
			SerialKeys.TryFormatSerialKey(ref serialKey, true, true, "");
			SerialKeys.TryFormatSerialKey(ref packageKey, true, true, "");
			return (string.CompareOrdinal(serialKey, packageKey) != 0) ? ActivationResult.LocalPackageInvalidKey : ActivationResult.OK;
		}

		/// <summary>
		/// Steps run in order: parse and verify the license line, match the serial key, resolve the
		/// password, optionally unmix it, then find a date line that decrypts.
		/// </summary>
		private static ActivationResult ActivateL2(StreamReader reader, string serialKey, string password, int mixIndex, InstanceInfo instance, out ActivationLicense license)
		{
			ActivationResult activationResult = TryParseLicense(reader.ReadLine(), out license);
			if (activationResult != ActivationResult.OK || license == null)
			{
				return activationResult;
			}
			// The serial key is checked a second time, against the signed masked key inside the
			// license rather than the unsigned header.
			if (!SerialKeysMatch(license.MaskedSerialKey, serialKey))
			{
				return ActivationResult.LocalPackageInvalidKey;
			}
			if (!TryParsePassword(license.PasswordPrefix, ref password))
			{
				return ActivationResult.LocalPackageInvalidPassword;
			}
			try
			{
				// A negative mixIndex means the password is used as given. A failure while
				// unmixing is reported as a bad password, not a package error.
				if (mixIndex >= 0)
				{
					password = OfflinePasswords.UnmixPassword(password, mixIndex);
				}
			}
			catch
			{
				return ActivationResult.LocalPackageInvalidPassword;
			}
			activationResult = ApplyDatePasswords(ReadLines(reader), password, license, instance);
			if (activationResult != ActivationResult.OK)
			{
				return activationResult;
			}
			return ActivationResult.OK;
		}

		/// <summary>
		/// Yields lines lazily until end of stream, so the date lines are read only as
		/// SelectPasswordLines consumes them.
		/// </summary>
		private static IEnumerable<string> ReadLines(StreamReader reader)
		{
			while (true)
			{
				string text = reader.ReadLine();
				if (text == null)
				{
					break;
				}
				yield return text;
			}
		}

		private static bool SerialKeysMatch(string maskedKey, string serialKey)
		{
			return SerialKeys.TryFormatSerialKey(ref maskedKey, true, true, "") && SerialKeys.TryFormatSerialKey(ref serialKey, true, true, "") && string.Compare(maskedKey, serialKey, StringComparison.OrdinalIgnoreCase) == 0;
		}

		private static bool TryParsePassword(string prefix, ref string password)
		{
			password = OfflinePasswords.ParsePassword(prefix, password);
			return !string.IsNullOrEmpty(password);
		}

		/// <summary>
		/// Expects "prefix:data;signature" with both parts in Base32. The signature is checked
		/// before any field is trusted, and the signed payload must be exactly nine comma-separated
		/// fields.
		/// </summary>
		private static ActivationResult TryParseLicense(string text, out ActivationLicense license)
		{
			license = null;
			if (string.IsNullOrEmpty(text))
			{
				return ActivationResult.LocalPackageInvalidSchema;
			}
			string[] array = text.Split(new char[2]
			{
				':',
				';'
			});
			if (array.Length != 3)
			{
				return ActivationResult.LocalPackageInvalidSchema;
			}
			byte[] data = Base32Codec.FromBase32(array[1]);
			byte[] hash = Base32Codec.FromBase32(array[2]);
			if (!LicenseHelper.VerifyEcdsa(data, hash))
			{
				return ActivationResult.LocalPackageInvalidLicense;
			}
			string[] array2 = Encoding.UTF8.GetString(data).Split(new char[1]
			{
				','
			});
			if (array2.Length != 9)
			{
				return ActivationResult.LocalPackageInvalidSchema;
			}
			// Bad GUID or number formats throw here; callers catch these and report them as
			// package errors.
			Guid activationCode = Guid.ParseExact(array2[0], "N");
			string passwordPrefix = array2[1];
			string maskedKey = array2[2];
			Guid productId = Guid.ParseExact(array2[3], "N");
			InstancePolicy instancePolicy = (InstancePolicy)int.Parse(array2[4], NumberStyles.Integer, CultureInfo.InvariantCulture);
			bool trial = string.Compare("T", array2[5], StringComparison.OrdinalIgnoreCase) == 0;
			Version version = null;
			// "U" leaves TargetVersion null. Otherwise the number packs four 16-bit parts, high to
			// low, for example 0x0001000200030004 becomes 1.2.3.4.
			if (string.Compare("U", array2[6], StringComparison.OrdinalIgnoreCase) != 0)
			{
				ulong num = ulong.Parse(array2[6], NumberStyles.Integer, CultureInfo.InvariantCulture);
				version = new Version((int)((num >> 48) & 0xFFFF), (int)((num >> 32) & 0xFFFF), (int)((num >> 16) & 0xFFFF), (int)(num & 0xFFFF));
			}
			string features = DecodeText(array2[7]);
			string extraData = DecodeText(array2[8]);
			license = new ActivationLicense
			{
				Part1 = text,
				Schema = "L2",
				ActivationCode = activationCode,
				PasswordPrefix = passwordPrefix,
				MaskedSerialKey = maskedKey,
				ProductId = productId,
				InstancePolicy = instancePolicy,
				TargetVersion = version,
				Features = features,
				ExtraData = extraData,
				ActivationParameters = new ActivationOptions(trial, false, false, false, DateTimeOffset.UtcNow, null)
			};
			return ActivationResult.OK;
		}

		private static string DecodeText(string text)
		{
			return LicenseHelper.TextFromBase64(text);
		}

		/// <summary>
		/// Tries the matching lines from last to first and keeps the first one that decrypts and
		/// parses. Lines that fail are skipped silently. If none match, the result is InvalidDate;
		/// if none decrypt, it is InvalidPassword.
		/// </summary>
		private static ActivationResult ApplyDatePasswords(IEnumerable<string> lines, string password, ActivationLicense license, InstanceInfo instance)
		{
			InstancePolicy instancePolicy = license.InstancePolicy;
			int modulus = InstanceModulus;
			int instanceIndex = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instance), instancePolicy);
			List<string> list = SelectPasswordLines(lines, modulus, instanceIndex);
			if (list.Count == 0)
			{
				return ActivationResult.LocalPackageInvalidDate;
			}
			for (int num = list.Count - 1; num >= 0; num--)
			{
				string input = list[num];
				string text = string.Empty;
				DateTimeOffset? dateTimeOffset = null;
				try
				{
					text = LicenseHelper.Decrypt(Base32Codec.FromBase32(input), license.MaskedSerialKey, password, license.ActivationCode, 1000, HashAlgorithmName.SHA256);
					dateTimeOffset = ParseExpiration(text, license.ActivationCode, modulus, instanceIndex);
				}
				catch
				{
				}
				if (dateTimeOffset.HasValue)
				{
					// Year 9999 stands for no expiry and becomes a null expiration.
					if (dateTimeOffset.Value.Year == 9999)
					{
						dateTimeOffset = null;
					}
					ActivationOptions activationParameters = license.ActivationParameters;
					license.InstanceIndex = instanceIndex;
					license.ActivationParameters = new ActivationOptions(activationParameters.Trial, activationParameters.SkipInstanceCheck, activationParameters.AllowDeactivation, activationParameters.AllowOffline, dateTimeOffset, activationParameters.RefreshPeriod);
					license.Part2 = text;
					return ActivationResult.OK;
				}
			}
			return ActivationResult.LocalPackageInvalidPassword;
		}

		/// <summary>
		/// The decoded bytes are a 16-byte activation code, a 4-byte packed value, and then a
		/// signature over those first 20 bytes. The packed value is
		/// (yyyy*100+mm)*modulus+instanceIndex; for example, 20250342 with modulus 100 gives index
		/// 42 and March 2025.
		/// </summary>
		private static DateTimeOffset? ParseExpiration(string text, Guid activationCode, int modulus, int instanceIndex)
		{
			try
			{
				byte[] array = LicenseHelper.FromBase64(text);
				if (array.Length <= 20)
				{
					return null;
				}
				// Signature verification is skipped only when the platform reports
				// PlatformID.Other.
				if (Environment.OSVersion.Platform != (PlatformID)7 && !LicenseHelper.VerifyEcdsa(Slice(array, 0, 20), Slice(array, 20, array.Length - 20)))
				{
					return null;
				}
				if (new Guid(Slice(array, 0, 16)) != activationCode)
				{
					return null;
				}
				int num = BitConverter.ToInt32(array, 16);
				if (num % modulus != instanceIndex)
				{
					return null;
				}
				num /= modulus;
				int year = num / 100;
				int month = num % 100;
				// The result is the first day of the month at midnight. A month outside 1 to 12
				// throws and returns null.
				DateTimeOffset value = CultureInfo.InvariantCulture.Calendar.ToDateTime(year, month, 1, 0, 0, 0, 0);
				return value;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Clamps count to the bytes that remain after offset, so a short array gives a shorter
		/// copy instead of throwing.
		/// </summary>
		private static byte[] Slice(byte[] source, int offset, int count)
		{
			if (offset + count > source.Length)
			{
				count = source.Length - offset;
			}
			byte[] array = new byte[count];
			Array.Copy(source, offset, array, 0, count);
			return array;
		}

		/// <summary>
		/// Lines have the form "code:password", with the code packed as yyyymm*modulus+index.
		/// Reading stops at the first malformed line or the first code later than the current local
		/// month, so lines must be in ascending date order. Only lines for this instance index are
		/// kept.
		/// </summary>
		private static List<string> SelectPasswordLines(IEnumerable<string> lines, int modulus, int instanceIndex)
		{
			DateTime now = DateTime.Now;
			int year = CultureInfo.InvariantCulture.Calendar.GetYear(now);
			int month = CultureInfo.InvariantCulture.Calendar.GetMonth(now);
			int num = year * 100 + month;
			List<string> list = new List<string>();
			foreach (string item in lines)
			{
				if (item == null)
				{
					break;
				}
				string[] array = item.Split(new char[1]
				{
					':'
				});
				if (array.Length != 2)
				{
					break;
				}
				if (!int.TryParse(array[0], out int result))
				{
					break;
				}
				if (result / modulus > num)
				{
					break;
				}
				if (result % modulus == instanceIndex)
				{
					list.Add(array[1]);
				}
			}
			return list;
		}

		/// <summary>
		/// Re-validates a stored license line and expiration text for the given instance, without a
		/// password. It returns LicenseError when the expiration does not match this instance or
		/// activation code.
		/// </summary>
		internal static ActivationResult TryActivateLicense(string schema, string licenseText, string expirationText, Guid instanceId, string instanceName, out ActivationLicense license)
		{
			if (string.Compare(schema, "L2", StringComparison.OrdinalIgnoreCase) != 0)
			{
				license = null;
				return ActivationResult.LocalPackageInvalidSchema;
			}
			ActivationResult result = TryParseLicense(licenseText, out license);
			if (result != ActivationResult.OK || license == null)
			{
				return result;
			}
			InstancePolicy instancePolicy = license.InstancePolicy;
			int modulus = InstanceModulus;
			int instanceIndex = InstanceTokens.GetInstanceIndex(InstanceTokens.GetInstanceToken(instanceId, instanceName), instancePolicy);
			DateTimeOffset? dateTimeOffset = ParseExpiration(expirationText, license.ActivationCode, modulus, instanceIndex);
			if (dateTimeOffset.HasValue)
			{
				if (dateTimeOffset.Value.Year == 9999)
				{
					dateTimeOffset = null;
				}
				ActivationOptions activationParameters = license.ActivationParameters;
				license.InstanceIndex = instanceIndex;
				license.ActivationParameters = new ActivationOptions(activationParameters.Trial, activationParameters.SkipInstanceCheck, activationParameters.AllowDeactivation, activationParameters.AllowOffline, dateTimeOffset, activationParameters.RefreshPeriod);
				return ActivationResult.OK;
			}
			return ActivationResult.LicenseError;
		}

		/// <summary>
		/// Used both to pack and to unpack the instance index, so its value must stay in step with
		/// the stored data.
		/// </summary>
		private static int InstanceModulus => 100;
	}
}
