/*
 * Wraps one license's native data, 'payload;signature', and derives its state on demand. Each
 * access to InnerData verifies the RSA signature again and re-parses the eleven comma-separated
 * base64 fields, so nothing parsed is cached. VerifyLicense rejects data for another product Guid,
 * and rejects a design-time license that is not Unlimited when the machine does not match. It then
 * classifies the license as trial or product, activated or expired, from GetLeftDays. IsRuntime
 * decides which day budget and which base date apply.
 */
using System;
using System.Text;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal class ProductLicense<T0> : LicenseCore<T0> where T0 : LicensedComponentBase, new()
	{
		public ProductLicense(string nativeData, bool isRuntime, DateTime baseDate)
		{
			this.NativeData = nativeData;
			this.IsRuntime = isRuntime;
			this.BaseDate = baseDate;
		}

		/// <summary>
		/// State and LicenseText each run a full VerifyLicense, so reading both verifies the
		/// signature twice.
		/// </summary>
		public ActivationState2 State
		{
			get
			{
				ActivationState2 state;
				string text;
				this.VerifyLicense(out state, out text);
				return state;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.State == ActivationState2.ProductActivated;
			}
		}

		public string LicenseText
		{
			get
			{
				ActivationState2 state;
				string text;
				this.VerifyLicense(out state, out text);
				return text;
			}
		}

		public string NativeData
		{
			get;
			private set;
		}

		public bool IsRuntime
		{
			get;
			private set;
		}

		public DateTime BaseDate
		{
			get;
			private set;
		}

		private ProductLicense<T0>.LicenseData InnerData
		{
			get
			{
				ProductLicense<T0>.LicenseData data = ProductLicense<T0>.Parse(this.NativeData);
				if (data == null)
				{
					return null;
				}
				// Data that is correctly signed but belongs to another product is treated as
				// absent.
				if (data.ProductCode != this.Product.Guid)
				{
					return null;
				}
				return data;
			}
		}

		/// <summary>
		/// Reads InnerData without a null check, so missing or invalid data throws here instead of
		/// returning a default.
		/// </summary>
		public bool Trial
		{
			get
			{
				return this.InnerData.Trial;
			}
		}

		public string Edition
		{
			get
			{
				if (this.InnerData != null)
				{
					return this.InnerData.Edition;
				}
				return string.Empty;
			}
		}

		public string Features
		{
			get
			{
				if (this.InnerData != null)
				{
					return this.InnerData.Features;
				}
				return string.Empty;
			}
		}

		public string Domains
		{
			get
			{
				if (this.InnerData != null)
				{
					return this.InnerData.Domains;
				}
				return string.Empty;
			}
		}

		public string SerialKey
		{
			get
			{
				if (this.InnerData != null)
				{
					return this.InnerData.SerialKey;
				}
				return string.Empty;
			}
		}

		public string MachineName
		{
			get
			{
				if (this.InnerData == null)
				{
					return string.Empty;
				}
				// For Unlimited licenses, the current machine's name is reported instead of the
				// stored one.
				if (this.InnerData.Unlimited)
				{
					return Environment.MachineName;
				}
				return this.InnerData.MachineName;
			}
		}

		public T0 Product
		{
			get
			{
				// Creates a new T0 on every access.
				return new T0();
			}
		}

		/// <summary>
		/// Returns null for empty data, for anything but exactly two ';' parts, for a signature
		/// that does not verify over the payload text, or for a payload that fails to parse.
		/// </summary>
		private static ProductLicense<T0>.LicenseData Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			string[] parts = value.Split(new char[]
			{
				';'
			});
			if (parts.Length != 2)
			{
				return null;
			}
			if (!LicenseCrypto.VerifySign(parts[0], parts[1]))
			{
				return null;
			}
			try
			{
				return ProductLicense<T0>.ParseCore(parts[0]);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Each field is unpadded base64 of UTF-8 text, and an empty field becomes an empty string.
		/// Numeric and boolean fields therefore must not be empty, or the whole parse fails.
		/// </summary>
		private static ProductLicense<T0>.LicenseData ParseCore(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			string[] parts = value.Split(new char[]
			{
				','
			});
			if (parts.Length != 11)
			{
				return null;
			}
			return new ProductLicense<T0>.LicenseData
			{
				ProductCode = Guid.Parse(ProductLicense<T0>.ConvertValue(parts[0])),
				SerialKey = ProductLicense<T0>.ConvertValue(parts[1]),
				MachineName = ProductLicense<T0>.ConvertValue(parts[2]),
				Unlimited = bool.Parse(ProductLicense<T0>.ConvertValue(parts[3])),
				ActivationDate = int.Parse(ProductLicense<T0>.ConvertValue(parts[4]), System.Globalization.CultureInfo.InvariantCulture),
				Trial = bool.Parse(ProductLicense<T0>.ConvertValue(parts[5])),
				DesignTimeLeft = int.Parse(ProductLicense<T0>.ConvertValue(parts[6]), System.Globalization.CultureInfo.InvariantCulture),
				RunTimeLeft = int.Parse(ProductLicense<T0>.ConvertValue(parts[7]), System.Globalization.CultureInfo.InvariantCulture),
				Edition = ProductLicense<T0>.ConvertValue(parts[8]),
				Features = ProductLicense<T0>.ConvertValue(parts[9]),
				Domains = ProductLicense<T0>.ConvertValue(parts[10])
			};
		}

		private static string ConvertValue(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			return Encoding.UTF8.GetString(LicenseCrypto.FromBase64(value));
		}

		/// <summary>
		/// Left 0 means no limit and returns int.MaxValue. A base date later than tomorrow returns
		/// -1, which counts as expired. A positive left is an absolute end day counted from the
		/// ConvertDate epoch. A negative left is a span of -left days from baseDate; for example,
		/// -30 with a baseDate ten days ago gives 20.
		/// </summary>
		private static int GetLeftDays(DateTime baseDate, int left)
		{
			if (left == 0)
			{
				return int.MaxValue;
			}
			if (baseDate > DateTime.Today.AddDays(1.0))
			{
				return -1;
			}
			if (left > 0)
			{
				return (ProductLicense<T0>.ConvertDate(left) - DateTime.Today).Days;
			}
			return (baseDate + TimeSpan.FromDays((double)(-(double)left)) - DateTime.Today).Days;
		}

		private static DateTime ConvertDate(int days)
		{
			return new DateTime(2000, 1, 1) + TimeSpan.FromDays((double)days);
		}

		public int GetLeftDays()
		{
			ProductLicense<T0>.LicenseData data = this.InnerData;
			if (data == null)
			{
				// Missing or invalid data reports -1, which counts as expired.
				return -1;
			}
			return ProductLicense<T0>.GetLeftDays(this.IsRuntime ? this.GetRunTimeBaseDate(data) : this.GetDesignTimeBaseDate(data), this.IsRuntime ? data.RunTimeLeft : data.DesignTimeLeft);
		}

		/// <summary>
		/// Uses BaseDate, capped at the design-time end when the license is not Unlimited. A
		/// positive DesignTimeLeft is an absolute end day, a negative one runs -DesignTimeLeft days
		/// from ActivationDate, and zero sets no cap. The earlier of BaseDate and the cap is
		/// returned.
		/// </summary>
		private DateTime GetRunTimeBaseDate(ProductLicense<T0>.LicenseData data)
		{
			DateTime baseDate = this.BaseDate;
			DateTime limit = DateTime.MaxValue;
			if (!data.Unlimited)
			{
				if (data.DesignTimeLeft > 0)
				{
					limit = ProductLicense<T0>.ConvertDate(data.DesignTimeLeft);
				}
				else if (data.DesignTimeLeft < 0)
				{
					limit = ProductLicense<T0>.ConvertDate(data.ActivationDate) + TimeSpan.FromDays((double)(-(double)data.DesignTimeLeft));
				}
			}
			if (!(limit > baseDate))
			{
				return limit;
			}
			return baseDate;
		}

		/// <summary>
		/// An Unlimited license may start from BaseDate when BaseDate is after activation and
		/// before the year 2050. Otherwise the activation date is the base.
		/// </summary>
		private DateTime GetDesignTimeBaseDate(ProductLicense<T0>.LicenseData data)
		{
			DateTime activationDate = ProductLicense<T0>.ConvertDate(data.ActivationDate);
			if (data.Unlimited)
			{
				if (this.BaseDate > activationDate)
				{
					if (this.BaseDate.Year < 2050)
					{
						return this.BaseDate;
					}
				}
			}
			return activationDate;
		}

		public void VerifyLicense(out ActivationState2 state, out string text)
		{
			T0 product = new T0();
			if (string.IsNullOrEmpty(this.NativeData))
			{
				state = ActivationState2.NoLicense;
				text = "No License";
				return;
			}
			// From here on, any early return leaves the InvalidLicense result.
			state = GrapeCity.Common.ActivationState2.InvalidLicense;
			text = "Invalid License";
			ProductLicense<T0>.LicenseData data = this.InnerData;
			if (data != null && data.ProductCode == product.Guid)
			{
				if (!this.IsRuntime)
				{
					if (!data.Unlimited)
					{
						// A '**' machine name holds one hex digit from GetMachineNameHash, so
						// '**A…' matches only when the hash is 10. A '-build' suffix further
						// limits it to a license-compiling entry assembly.
						if (data.MachineName.StartsWith("**"))
						{
							if (!data.MachineName.StartsWith(string.Format("**{0:X}", ProductLicense<T0>.GetMachineNameHash())))
							{
								return;
							}
							if (data.MachineName.EndsWith("-build") && !ProductLicense<T0>.IsLicenseCompiling())
							{
								return;
							}
						}
						else if (data.MachineName != Environment.MachineName)
						{
							return;
						}
					}
				}
				int leftDays = this.GetLeftDays();
				// Zero days left still counts as active; only negative values expire.
				bool expired = leftDays < 0;
				string daysText = (leftDays == 2147483647) ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture, " ({0} days left)", leftDays);
				if (data.Trial)
				{
					state = ((!expired) ? ActivationState2.TrialActivated : ActivationState2.TrialExpired);
					text = (expired ? "Trial License, Expired" : ("Trial License, Activated" + daysText));
					return;
				}
				state = ((!expired) ? ActivationState2.ProductActivated : ActivationState2.ProductExpired);
				text = (expired ? "Product License, Expired" : ("Product License, Activated" + daysText));
			}
		}

		/// <summary>
		/// Reduces the machine name to 0..15. Each char is shifted left by its index, OR'd with
		/// itself shifted right by 16 minus the index, truncated to short and XORed into num. The
		/// low nibble is then XORed with the next nibble. Example: name 'A' (0x41) gives num 0x41,
		/// then (0x04 ^ 0x41) &amp; 15 = 5.
		/// </summary>
		private static int GetMachineNameHash()
		{
			string text = Environment.MachineName;
			short num = 0;
			for (int i = 0; i < text.Length; i++)
			{
				short num2 = (short)text[i];
				num2 = (short)((int)num2 << i | (int)num2 >> 16 - i);
				num ^= num2;
			}
			num = (short)(((int)num >> 4 ^ (int)num) & 15);
			return (int)num;
		}

		/// <summary>
		/// Detected only by the entry assembly's full name starting with 'lc' and ending with a
		/// specific public key token.
		/// </summary>
		private static bool IsLicenseCompiling()
		{
			System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				string fullName = entryAssembly.FullName;
				if (fullName != null && fullName.StartsWith("lc", StringComparison.OrdinalIgnoreCase) && fullName.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fields appear in the payload's comma order. ActivationDate and positive day limits are
		/// day counts from the ConvertDate epoch; a zero limit means unlimited and a negative one
		/// is a span in days.
		/// </summary>
		private class LicenseData
		{
			public Guid ProductCode;

			public string SerialKey;

			public string MachineName;

			public bool Unlimited;

			public int ActivationDate;

			public bool Trial;

			public int DesignTimeLeft;

			public int RunTimeLeft;

			public string Edition;

			public string Features;

			public string Domains;
		}
	}
}
