using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Maps an activation code to an encoded install time. Guid.Empty is the key for the product
	/// itself.
	/// </summary>
	internal class InstallDateStore
	{
		private Dictionary<Guid, Guid> entries = new Dictionary<Guid, Guid>();

		public string NativeData
		{
			get
			{
				return Pack();
			}
			set
			{
				Unpack(value);
			}
		}

		/// <summary>
		/// The first install time is kept; calling this again never overwrites it.
		/// </summary>
		public void InstallProduct()
		{
			if (!entries.ContainsKey(Guid.Empty))
			{
				entries[Guid.Empty] = EncodeTimestamp();
			}
		}

		public DateTimeOffset? GetProductInstallDate()
		{
			if (entries.TryGetValue(Guid.Empty, out Guid value))
			{
				return DecodeTimestamp(value);
			}
			return null;
		}

		public void InstallLicense(Guid activationCode)
		{
			if (!entries.ContainsKey(activationCode))
			{
				entries[activationCode] = EncodeTimestamp();
			}
		}

		public DateTimeOffset? GetLicenseInstallDate(Guid activationCode)
		{
			if (entries.TryGetValue(activationCode, out Guid value))
			{
				return DecodeTimestamp(value);
			}
			return null;
		}

		/// <summary>
		/// One "key:value" line per entry, both in GUID N format, which Unpack reads back.
		/// </summary>
		public string Pack()
		{
			using (StringWriter stringWriter = new StringWriter())
			{
				foreach (Guid key in entries.Keys)
				{
					stringWriter.WriteLine($"{key:N}:{entries[key]:N}");
				}
				return stringWriter.ToString();
			}
		}

		/// <summary>
		/// Replaces all entries. Lines that are malformed are skipped, and a duplicate key keeps
		/// the last value. Null is treated as empty.
		/// </summary>
		public void Unpack(string value)
		{
			entries.Clear();
			using (StringReader stringReader = new StringReader(value ?? string.Empty))
			{
				string text;
				for (text = stringReader.ReadLine(); text != null; text = stringReader.ReadLine())
				{
					text = text.Trim();
					string[] array = text.Split(new char[1]
					{
						':'
					}, StringSplitOptions.RemoveEmptyEntries);
					if (array.Length >= 2 && Guid.TryParseExact(array[0], "N", out Guid result) && Guid.TryParseExact(array[1], "N", out Guid result2))
					{
						entries[result] = result2;
					}
				}
			}
		}

		/// <summary>
		/// Uses a random GUID's even bytes as a mask. Each odd byte holds a timestamp byte XORed
		/// with the mask, rotated left by its index, then inverted. DecodeTimestamp reverses those
		/// steps in the opposite order.
		/// </summary>
		private static Guid EncodeTimestamp()
		{
			Guid guid = Guid.NewGuid();
			byte[] array = guid.ToByteArray();
			byte[] bytes = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			for (int i = 0; i < 8; i++)
			{
				byte b = array[i * 2];
				b ^= bytes[i];
				b = (byte)((b << i) | (b >> 8 - i));
				array[i * 2 + 1] = b;
				array[i * 2 + 1] ^= byte.MaxValue;
			}
			return new Guid(array);
		}

		private static DateTimeOffset? DecodeTimestamp(Guid value)
		{
			byte[] array = value.ToByteArray();
			byte[] array2 = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				byte b = (byte)(array[i * 2 + 1] ^ 0xFF);
				b = (byte)((b >> i) | (b << 8 - i));
				array2[i] = (byte)(b ^ array[i * 2]);
			}
			return DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt64(array2, 0));
		}
	}
}
