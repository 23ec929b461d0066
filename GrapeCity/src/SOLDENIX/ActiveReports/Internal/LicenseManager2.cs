/*
 * Checks a signed license string for the product type T0 and reports its activation state, message
 * and remaining days. The string has the form payload;signature, where the payload is eleven
 * comma-separated Base64 fields. InnerData parses and verifies it again on every access and gives
 * null when the signature, the format or the product GUID does not match. VerifyLicense adds a
 * machine check at design time, then uses GetLeftDays to choose between activated and expired.
 * State and LicenseText each run the full verification.
 */
using System;
using System.Reflection;
using GCC = GrapeCity.Common.ActivationState3;

namespace GrapeCity.ActiveReports.Internal
{
	internal
	class LicenseManager2<T0> : LicenseManagerBase<T0>
		where T0 : LicensedProduct, new()
	{
		public
		GCC State
		{
			get
			{
				VerifyLicense(out var state, out var text);
				return state;
			}
		}

		public
		bool IsValid
		{
			get
			{
				// Only an unexpired, non-trial product license counts as valid; an active trial
				// gives false.
				return State == GCC.ProductActivated;
			}
		}

		public
		string LicenseText
		{
			get
			{
				VerifyLicense(out var state, out var text);
				return text;
			}
		}

		public
		bool Trial
		{
			get
			{
				return InnerData.Trial;
			}
		}

		public
		string Edition
		{
			get
			{
				return InnerData?.Edition ?? string.Empty;
			}
		}

		public
		string Features
		{
			get
			{
				return InnerData?.Features ?? string.Empty;
			}
		}

		public
		string Domains
		{
			get
			{
				return InnerData?.Domains ?? string.Empty;
			}
		}

		public
		string SerialKey
		{
			get
			{
				return InnerData?.SerialKey ?? string.Empty;
			}
		}

		public
		string MachineName
		{
			get
			{
				var data = InnerData;
				if (data == null)
				{
					return string.Empty;
				}

				// For an unlimited license, the current machine's name is reported instead of the
				// stored one.
				return data.Unlimited ? Environment.MachineName : data.MachineName;
			}
		}

		public
		LicenseManager2(string data, bool isRuntime, DateTime baseDate)
		{
			NativeData = data;
			IsRuntime = isRuntime;
			BaseDate = baseDate;
		}

		public
		string NativeData
		{
			get;
			private set;
		}

		public
		bool IsRuntime
		{
			get;
			private set;
		}

		public
		DateTime BaseDate
		{
			get;
			private set;
		}

		private
		LicenseData InnerData
		{
			get
			{
				var data = Parse(NativeData);
				if (data == null)
				{
					return null;
				}

				if (data.ProductCode != Product.Guid)
				{
					return null;
				}

				return data;
			}
		}

		public
		T0 Product
		{
			get
			{
				// A new T0 is built on every read, which is why T0 needs a parameterless
				// constructor.
				return new T0();
			}
		}

		private
		static LicenseData Parse(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}

			// Exactly one ';' is allowed: the first part is the signed payload and the second part
			// is its Base64 signature.
			var ary = data.Split(';');
			if (ary.Length != 2)
			{
				return null;
			}

			if (!LicenseCrypto.VerifySign(ary[0], ary[1]))
			{
				return null;
			}

			// A field that fails to parse, such as a bad GUID, bool or int, makes the whole
			// license null instead of throwing.
			try
			{
				return ParseCore(ary[0]);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private
		static LicenseData ParseCore(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}

			var ary = data.Split(',');
			if (ary.Length != 11)
			{
				return null;
			}

			// Each field is Base64 of UTF-8 text. Empty fields become empty strings, which then
			// fail to parse for the GUID, bool and int fields.
			return new LicenseData
			{
				ProductCode = Guid.Parse(ConvertValue(ary[0])),
				SerialKey = ConvertValue(ary[1]),
				MachineName = ConvertValue(ary[2]),
				Unlimited = bool.Parse(ConvertValue(ary[3])),
				ActivationDate = int.Parse(ConvertValue(ary[4]), System.Globalization.CultureInfo.InvariantCulture),
				Trial = bool.Parse(ConvertValue(ary[5])),
				DesignTimeLeft = int.Parse(ConvertValue(ary[6]), System.Globalization.CultureInfo.InvariantCulture),
				RunTimeLeft = int.Parse(ConvertValue(ary[7]), System.Globalization.CultureInfo.InvariantCulture),
				Edition = ConvertValue(ary[8]),
				Features = ConvertValue(ary[9]),
				Domains = ConvertValue(ary[10]),
			};
		}

		private
		static string ConvertValue(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : System.Text.Encoding.UTF8.GetString(LicenseCrypto.FromBase64(value));
		}

		private
		static int GetLeftDays(DateTime baseDate, int days)
		{
			// Zero means no limit and gives int.MaxValue. A base date more than a day ahead of
			// today gives -1, meaning expired. A positive value is an absolute day number counted
			// by ConvertDate. A negative value is a length counted from baseDate: -30 with a base
			// date 10 days ago leaves 20 days.
			if (days == 0)
			{
				return int.MaxValue;
			}

			if (baseDate > DateTime.Today.AddDays(1.0))
			{
				return -1;
			}

			return days>0 ?
				(ConvertDate(days) - DateTime.Today).Days :
				(baseDate + TimeSpan.FromDays(-days) - DateTime.Today).Days;
		}

		private
		static DateTime ConvertDate(int days)
		{
			// Turns a day number into a date counted from a fixed epoch; ActivationDate and
			// positive limits use this encoding.
			return new DateTime(2000, 1, 1) + TimeSpan.FromDays(days);
		}

		public
		int GetLeftDays()
		{
			var data = InnerData;
			if (data == null)
			{
				return -1;
			}

			// Run-time checks use RunTimeLeft and design-time checks use DesignTimeLeft, each with
			// its own base date.
			return GetLeftDays(
				IsRuntime ? GetRunTimeBaseDate(data) : GetDesignTimeBaseDate(data),
				IsRuntime ? data.RunTimeLeft : data.DesignTimeLeft);
		}

		private
		DateTime GetRunTimeBaseDate(LicenseData data)
		{
			var baseDate = BaseDate;
			var limit = DateTime.MaxValue;

			// For a limited license, the design-time end caps the run-time base. That end is an
			// absolute day when DesignTimeLeft is positive, or activation plus the length when it
			// is negative: -90 gives activation + 90 days. An unlimited license, or a zero value,
			// leaves BaseDate unchanged.
			if (!data.Unlimited)
			{
				if (data.DesignTimeLeft > 0)
				{
					limit = ConvertDate(data.DesignTimeLeft);
				}
				else if (data.DesignTimeLeft < 0)
				{
					limit = ConvertDate(data.ActivationDate) + TimeSpan.FromDays(-data.DesignTimeLeft);
				}
			}

			return limit > baseDate ? baseDate : limit;
		}

		private
		DateTime GetDesignTimeBaseDate(LicenseData data)
		{
			// Design time counts from activation. The exception is an unlimited license whose
			// BaseDate is later than activation and before year 2050, which counts from BaseDate.
			var activationDate = ConvertDate(data.ActivationDate);
			if (data.Unlimited)
			{
				if (BaseDate > activationDate)
				{
					if (BaseDate.Year < 2050)
					{
						return BaseDate;
					}
				}
			}

			return activationDate;
		}

		public
		void VerifyLicense(out GCC state, out string txt)
		{
			var product = new T0();
			if (string.IsNullOrEmpty(NativeData))
			{
				state = GCC.NoLicense;
				txt = "No License";
				return;
			}

			// The default is invalid, so every early return below reports an invalid license.
			state = GCC.InvalidLicense;
			txt = "Invalid License";

			var data = InnerData;
			if (data == null || data.ProductCode != product.Guid)
			{
				return;
			}

			// The machine binding applies only at design time and only to limited licenses.
			if (!IsRuntime && !data.Unlimited)
			{
				// A '**' prefix stores the hex of a 4-bit hash of the machine name instead of the
				// name, so a hash of 11 requires '**B'. A '-build' suffix also requires
				// IsLicenseCompiling.
				if (data.MachineName.StartsWith("**"))
				{
					if (!data.MachineName.StartsWith($"**{GetMachineNameHash():X}"))
					{
						return;
					}

					if (data.MachineName.EndsWith("-build") && !IsLicenseCompiling())
					{
						return;
					}
				}
				else if (data.MachineName != Environment.MachineName)
				{
					return;
				}
			}

			var leftDays = GetLeftDays();
			var expired = leftDays < 0;

			// A day count is shown only when there is a limit; int.MaxValue means no limit.
			var daysText = leftDays == int.MaxValue ? "" :
				string.Format(System.Globalization.CultureInfo.InvariantCulture, " ({0} days left)", leftDays);

			if (data.Trial)
			{
				state = expired ? GCC.TrialExpired : GCC.TrialActivated;
				txt = expired ? "Trial License, Expired" : "Trial License, Activated" + daysText;
				return;
			}

			state = expired ? GCC.ProductExpired : GCC.ProductActivated;
			txt = expired ? "Product License, Expired" : "Product License, Activated" + daysText;
		}

		private
		class LicenseData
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

		private
		static int GetMachineNameHash()
		{
			// Each character is rotated left by its index within 16 bits and XORed into num. The
			// result is folded to 0..15 by XORing num with num>>4 and masking with 0xF.
			var str = Environment.MachineName;
			short num = 0;

			for (var i = 0; i < str.Length; i++)
			{
				short ch = (short)str[i];
				num ^= (short)((ch<<i)|(ch>>(16-i)));
			}

			num = (short)(((num>>4)^num) & 0xF);
			return num;
		}

		private
		static bool IsLicenseCompiling()
		{
			// Returns false when there is no entry assembly; otherwise both the prefix and the
			// suffix checks ignore case.
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
			{
				var fullName = entryAssembly.FullName;
				if (fullName != null
				&& fullName.StartsWith("lc", StringComparison.OrdinalIgnoreCase)
				&& fullName.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}
	}
}
